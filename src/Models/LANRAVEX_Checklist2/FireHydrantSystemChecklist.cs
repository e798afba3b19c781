/*
 * Maps one fire hydrant checklist entry of dbo.Fire_Hydrant_System_Checklist. Each entry holds the
 * inspection date, a set of condition and level readings kept as short strings, a remark, and a
 * done-by / reviewed-by sign-off pair with an approval status. The LN2 and UPS checklists in the
 * same namespace use the same log_id key and sign-off layout.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("Fire_Hydrant_System_Checklist", Schema = "dbo")]
    public class FireHydrantSystemChecklist
    {
        /// <summary>
        /// The key column is log_id rather than Id, and the database generates it on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("log_id")]
        public int LogId { get; set; }

        /// <summary>
        /// Because this value is non-nullable, [Required] is always met, and an unset value reads
        /// as DateTime.MinValue instead of failing validation.
        /// </summary>
        [Column("checklist_date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        [Column("fire_hydrant_id")]
        [MaxLength(50)]
        public string? FireHydrantId { get; set; }

        [Column("battery_condition")]
        [MaxLength(50)]
        public string? BatteryCondition { get; set; }

        [Column("engine_oil_level")]
        [MaxLength(50)]
        public string? EngineOilLevel { get; set; }

        [Column("diesel_level")]
        [MaxLength(50)]
        public string? DieselLevel { get; set; }

        /// <summary>
        /// ControlPanelMode and the two flag columns PanelManualMode and PanelAutoMode are stored
        /// separately with different length limits (20 against 10), and nothing here keeps them in
        /// agreement.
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

        [Column("engine_condition")]
        [MaxLength(50)]
        public string? EngineCondition { get; set; }

        [Column("water_sump_level")]
        [MaxLength(50)]
        public string? WaterSumpLevel { get; set; }

        [Column("coolant_level")]
        [MaxLength(50)]
        public string? CoolantLevel { get; set; }

        [Column("panel_auto_mode")]
        [MaxLength(10)]
        public string? PanelAutoMode { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

        [Column("approval_status")]
        [MaxLength(20)]
        public string? ApprovalStatus { get; set; }

        /// <summary>
        /// DoneBy/DoneDatetime and ReviewedBy/ReviewedDatetime are independent nullable pairs, and
        /// the class does not require the review to come after completion.
        /// </summary>
        [Column("done_by")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        [Column("done_datetime")]
        public DateTime? DoneDatetime { get; set; }

        [Column("reviewed_by")]
        [MaxLength(100)]
        public string? ReviewedBy { get; set; }

        [Column("reviewed_datetime")]
        public DateTime? ReviewedDatetime { get; set; }
    }
}
