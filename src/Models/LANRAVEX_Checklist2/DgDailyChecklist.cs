/*
 * Maps one row of dbo.DG_Daily_Checklist for Entity Framework, keyed by a database-generated
 * log_id. It is laid out like the air compressor checklist: number, type and date, then equipment
 * identity, then readings and condition fields, then approval and done/reviewed sign-offs. Battery
 * voltages, diesel litres and capacity are nullable decimals, while modes, levels and conditions
 * are short strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("DG_Daily_Checklist", Schema = "dbo")]
    public class DgDailyChecklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("log_id")]
        public int LogId { get; set; }

        [Column("checklist_number")]
        [MaxLength(50)]
        public string? ChecklistNumber { get; set; }

        [Column("checklist_type")]
        [MaxLength(50)]
        public string? ChecklistType { get; set; }

        /// <summary>
        /// ChecklistDate is the only Required field. As a value type it can't be null, so an unset
        /// one holds DateTime.MinValue.
        /// </summary>
        [Column("checklist_date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        [Column("dg_id")]
        [MaxLength(50)]
        public string? DgId { get; set; }

        /// <summary>
        /// B1 and B2 are stored in separate columns. Nothing here combines or compares them.
        /// </summary>
        [Column("battery_vtg_b1")]
        public decimal? BatteryVtgB1 { get; set; }

        [Column("battery_vtg_b2")]
        public decimal? BatteryVtgB2 { get; set; }

        [Column("engine_oil_level")]
        [MaxLength(20)]
        public string? EngineOilLevel { get; set; }

        [Column("diesel_level_liters")]
        public decimal? DieselLevelLiters { get; set; }

        /// <summary>
        /// ControlPanelMode, PanelManualMode and PanelAutoMode are three independent columns, with
        /// no check tying their values together.
        /// </summary>
        [Column("control_panel_mode")]
        [MaxLength(20)]
        public string? ControlPanelMode { get; set; }

        [Column("panel_manual_mode")]
        [MaxLength(10)]
        public string? PanelManualMode { get; set; }

        [Column("leakage_status")]
        [MaxLength(50)]
        public string? LeakageStatus { get; set; }

        [Column("battery_charger_status")]
        [MaxLength(50)]
        public string? BatteryChargerStatus { get; set; }

        [Column("filter_condition")]
        [MaxLength(50)]
        public string? FilterCondition { get; set; }

        [Column("coolant_level")]
        [MaxLength(50)]
        public string? CoolantLevel { get; set; }

        [Column("engine_condition")]
        [MaxLength(50)]
        public string? EngineCondition { get; set; }

        [Column("panel_auto_mode")]
        [MaxLength(10)]
        public string? PanelAutoMode { get; set; }

        [Column("equipment_name")]
        [MaxLength(100)]
        public string? EquipmentName { get; set; }

        [Column("equipment_id")]
        [MaxLength(50)]
        public string? EquipmentId { get; set; }

        /// <summary>
        /// Capacity is a bare decimal, and no unit is recorded with it.
        /// </summary>
        [Column("capacity")]
        public decimal? Capacity { get; set; }

        [Column("frequency_interval")]
        [MaxLength(50)]
        public string? FrequencyInterval { get; set; }

        [Column("working_condition")]
        [MaxLength(20)]
        public string? WorkingCondition { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

        /// <summary>
        /// ApprovalStatus has no MaxLength here, while the fire alarm and hydrant logs cap the same
        /// field at 20.
        /// </summary>
        [Column("approval_status")]
        public string? ApprovalStatus { get; set; }

        [Column("done_by")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        /// <summary>
        /// Done and reviewed times are nullable, so a row can exist before sign-off.
        /// </summary>
        [Column("done_datetime")]
        public DateTime? DoneDatetime { get; set; }

        [Column("reviewed_by")]
        [MaxLength(100)]
        public string? ReviewedBy { get; set; }

        [Column("reviewed_datetime")]
        public DateTime? ReviewedDatetime { get; set; }
    }
}
