/*
 * Maps one row of dbo.Feeder_Daily_Checklist for Entity Framework. Each Column attribute binds a
 * property to its underscored column, and MaxLength and Required set column size, nullability and
 * annotation validation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist
{
    [Table("Feeder_Daily_Checklist", Schema = "dbo")]
    public class FeederDailyChecklist
    {
        /// <summary>
        /// The database assigns Id on insert, so a new row leaves it at 0.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("Checklist_ID")]
        [MaxLength(150)]
        public string? ChecklistId { get; set; }

        [Column("Checklist_Date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        [Column("Time_Slot")]
        [Required]
        [MaxLength(50)]
        public string TimeSlot { get; set; } = null!;

        [Column("Panel_Name")]
        [MaxLength(150)]
        public string? PanelName { get; set; }

        [Column("Opening_Reading")]
        public decimal? OpeningReading { get; set; }

        [Column("Closing_Reading")]
        public decimal? ClosingReading { get; set; }

        /// <summary>
        /// Stored as supplied; nothing in this class computes it from the opening and closing
        /// readings.
        /// </summary>
        [Column("Total_Units")]
        public decimal? TotalUnits { get; set; }

        /// <summary>
        /// Remark has no Column or MaxLength attribute, so it maps to a column named Remark with no
        /// length limit from these annotations.
        /// </summary>
        public string? Remark { get; set; }

        [Column("Done_By")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        [Column("Done_DateTime")]
        public DateTime? DoneDateTime { get; set; }

        [Column("Reviewed_By")]
        [MaxLength(100)]
        public string? ReviewedBy { get; set; }

        [Column("Reviewed_DateTime")]
        public DateTime? ReviewedDateTime { get; set; }
    }
}
