/*
 * Maps one row of dbo.Utility_Daily_Checklist for Entity Framework as a generic entry. A row holds
 * a section and equipment name, up to three parameter–value pairs, a status, remarks and
 * checked-by and approved-by names. There are no Column attributes, so every column takes its
 * property's name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist3
{
    [Table("Utility_Daily_Checklist", Schema = "dbo")]
    public class UtilityDailyChecklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// EntryDate and EntryDateTime lack Required but are non-nullable value types. They still
        /// map to non-null columns and hold DateTime.MinValue if unset.
        /// </summary>
        public DateTime EntryDate { get; set; }
        public DateTime EntryDateTime { get; set; }

        [MaxLength(50)]
        public string? ShiftName { get; set; }

        [Required]
        [MaxLength(200)]
        public string SectionName { get; set; } = null!;

        [Required]
        [MaxLength(300)]
        public string EquipmentName { get; set; } = null!;

        /// <summary>
        /// Each ParameterN names a reading and ValueN holds it as text, so numeric values need
        /// parsing.
        /// </summary>
        [MaxLength(150)]
        public string? Parameter1 { get; set; }

        [MaxLength(150)]
        public string? Value1 { get; set; }

        [MaxLength(150)]
        public string? Parameter2 { get; set; }

        [MaxLength(150)]
        public string? Value2 { get; set; }

        [MaxLength(150)]
        public string? Parameter3 { get; set; }

        [MaxLength(150)]
        public string? Value3 { get; set; }

        [MaxLength(50)]
        public string? Status { get; set; }

        [MaxLength(500)]
        public string? Remarks { get; set; }

        [MaxLength(100)]
        public string? CheckedBy { get; set; }

        [MaxLength(100)]
        public string? ApprovedBy { get; set; }

        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
