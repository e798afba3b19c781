/*
 * Maps one row of dbo.Fire_Hydrant_Pump_Critical_Log for Entity Framework. A row is a dated
 * pressure reading for one item, identified by name and id_number, with working condition, remark,
 * approval status and done/reviewed sign-offs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("Fire_Hydrant_Pump_Critical_Log", Schema = "dbo")]
    public class FireHydrantPumpCriticalLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("log_id")]
        public int LogId { get; set; }

        /// <summary>
        /// LogDate is the only Required column; every other field, pressure included, may be null.
        /// </summary>
        [Column("log_date")]
        [Required]
        public DateTime LogDate { get; set; }

        [Column("equipment_name")]
        [MaxLength(100)]
        public string? EquipmentName { get; set; }

        [Column("id_number")]
        [MaxLength(50)]
        public string? IdNumber { get; set; }

        /// <summary>
        /// Pressure is stored with no unit column and no declared precision.
        /// </summary>
        [Column("pressure")]
        public decimal? Pressure { get; set; }

        [Column("frequency_interval")]
        [MaxLength(50)]
        public string? FrequencyInterval { get; set; }

        [Column("working_condition")]
        [MaxLength(20)]
        public string? WorkingCondition { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

        /// <summary>
        /// ApprovalStatus is capped at 20 characters, the same as in the fire alarm checklist.
        /// </summary>
        [Column("approval_status")]
        [MaxLength(20)]
        public string? ApprovalStatus { get; set; }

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
