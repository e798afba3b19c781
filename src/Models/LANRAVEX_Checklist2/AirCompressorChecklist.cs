/*
 * Maps one row of dbo.Air_Compressor_Checklist for Entity Framework, using lower-case snake_case
 * columns and an identity key named log_id. Numeric readings such as pressure, pressure range and
 * dryer temperatures are nullable decimals. Condition and check fields are short strings capped at
 * 10 to 50 characters. Done and reviewed sign-offs close the row. ChecklistDate is the only
 * Required property, so any other field may be left null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("Air_Compressor_Checklist", Schema = "dbo")]
    public class AirCompressorChecklist
    {
        /// <summary>
        /// The Column attribute renames the key to log_id, and the database fills it on insert.
        /// </summary>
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

        [Column("checklist_date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        /// <summary>
        /// CompressorId and EquipmentId are separate optional strings. No key or relation is
        /// declared between this table and any other.
        /// </summary>
        [Column("compressor_id")]
        [MaxLength(50)]
        public string? CompressorId { get; set; }

        [Column("main_supply")]
        [MaxLength(10)]
        public string? MainSupply { get; set; }

        /// <summary>
        /// PressurePsi and PressureRange are both plain decimals. Nothing here links them or checks
        /// one against the other.
        /// </summary>
        [Column("pressure_psi")]
        public decimal? PressurePsi { get; set; }

        [Column("coolant_pump_condition")]
        [MaxLength(50)]
        public string? CoolantPumpCondition { get; set; }

        [Column("condenser_fan_condition")]
        [MaxLength(50)]
        public string? CondenserFanCondition { get; set; }

        [Column("compressor_motor_condition")]
        [MaxLength(50)]
        public string? CompressorMotorCondition { get; set; }

        [Column("oil_leakage")]
        [MaxLength(10)]
        public string? OilLeakage { get; set; }

        [Column("coolant_leakage")]
        [MaxLength(10)]
        public string? CoolantLeakage { get; set; }

        [Column("air_leakage")]
        [MaxLength(10)]
        public string? AirLeakage { get; set; }

        [Column("drain_water_system")]
        [MaxLength(10)]
        public string? DrainWaterSystem { get; set; }

        [Column("auto_drain_test")]
        [MaxLength(50)]
        public string? AutoDrainTest { get; set; }

        [Column("drain_u_trap")]
        [MaxLength(10)]
        public string? DrainUTrap { get; set; }

        [Column("air_dryer_set_temp")]
        public decimal? AirDryerSetTemp { get; set; }

        /// <summary>
        /// Running hours is text, not a number, so sorting or summing it needs a parse first.
        /// </summary>
        [Column("running_hours")]
        [MaxLength(50)]
        public string? RunningHours { get; set; }

        [Column("equipment_name")]
        [MaxLength(150)]
        public string? EquipmentName { get; set; }

        [Column("equipment_id")]
        [MaxLength(50)]
        public string? EquipmentId { get; set; }

        [Column("frequency_interval")]
        [MaxLength(50)]
        public string? FrequencyInterval { get; set; }

        [Column("working_condition")]
        [MaxLength(20)]
        public string? WorkingCondition { get; set; }

        [Column("pressure_range")]
        public decimal? PressureRange { get; set; }

        [Column("air_dryer_current_temp")]
        public decimal? AirDryerCurrentTemp { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

        /// <summary>
        /// EF queries the column named in the attribute. The property can be renamed freely, but
        /// the string must match the table's column.
        /// </summary>
        [Column("aproval_status")]
        public string? AprovalStatus { get; set; }

        [Column("done_by")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        /// <summary>
        /// DoneDatetime and ReviewedDatetime are nullable, so an unsigned or unreviewed row stores
        /// null.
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
