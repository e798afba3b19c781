/*
 * Maps one row of dbo.Static_Switch_Checklist for Entity Framework. A row is a dated, time-slotted
 * check of one item's two input statuses and its output source, signed by a technician and a
 * reviewer. Column attributes bind properties to underscored columns, and MaxLength sets column
 * width and validation limits.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist
{
    [Table("Static_Switch_Checklist", Schema = "dbo")]
    public class StaticSwitchChecklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("Checklist_ID")]
        [Required]
        [MaxLength(50)]
        public string ChecklistId { get; set; } = null!;

        /// <summary>
        /// Required adds little to a DateTime, which always has a value. An unset date is
        /// DateTime.MinValue, not null.
        /// </summary>
        [Column("Checklist_Date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        [MaxLength(20)]
        public string? Frequency { get; set; }

        [Column("Time_Slot")]
        [Required]
        [MaxLength(50)]
        public string TimeSlot { get; set; } = null!;

        [Column("Equipment_Name")]
        [MaxLength(100)]
        public string? EquipmentName { get; set; }

        /// <summary>
        /// Location and Remark have no Column attribute and map to same-named columns. Remark alone
        /// has no MaxLength.
        /// </summary>
        [MaxLength(100)]
        public string? Location { get; set; }

        [Column("Input_1_Status")]
        [MaxLength(20)]
        public string? Input1Status { get; set; }

        [Column("Input_2_Status")]
        [MaxLength(20)]
        public string? Input2Status { get; set; }

        [Column("Output_Source")]
        [MaxLength(20)]
        public string? OutputSource { get; set; }

        public string? Remark { get; set; }

        [Column("Technician_Name")]
        [MaxLength(100)]
        public string? TechnicianName { get; set; }

        [Column("Technician_DateTime")]
        public DateTime? TechnicianDateTime { get; set; }

        [Column("Reviewed_Name")]
        [MaxLength(100)]
        public string? ReviewedName { get; set; }

        [Column("Reviewed_DateTime")]
        public DateTime? ReviewedDateTime { get; set; }
    }
}
