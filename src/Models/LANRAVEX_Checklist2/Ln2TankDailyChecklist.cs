/*
 * Maps one LN2 tank checklist reading of dbo.LN2_Tank_Daily_Checklist: location and item, working
 * status, numeric tank pressure and storage level, and the same done-by / reviewed-by sign-off as
 * the other checklist tables.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("LN2_Tank_Daily_Checklist", Schema = "dbo")]
    public class Ln2TankDailyChecklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("log_id")]
        public int LogId { get; set; }

        [Column("location")]
        [MaxLength(150)]
        public string? Location { get; set; }

        [Column("checklist_item")]
        [MaxLength(200)]
        public string? ChecklistItem { get; set; }

        [Column("checklist_date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        /// <summary>
        /// The time of day is held apart from ChecklistDate. A full timestamp is ChecklistDate.Date
        /// plus ChecklistTime.ToTimeSpan(), so a ChecklistTime of 08:30 gives 08:30 on the
        /// checklist date. An unset value is midnight, which [Required] does not catch.
        /// </summary>
        [Column("checklist_time")]
        [Required]
        public TimeOnly ChecklistTime { get; set; }

        [Column("working_status")]
        [MaxLength(20)]
        public string? WorkingStatus { get; set; }

        /// <summary>
        /// No precision or unit is declared, so the scale comes from the provider's decimal
        /// mapping.
        /// </summary>
        [Column("tank_pressure")]
        public decimal? TankPressure { get; set; }

        [Column("storage_level")]
        public decimal? StorageLevel { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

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
