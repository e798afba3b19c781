/*
 * Maps dbo.ChecklistMaster, the root of the checklist tables. Items, equipment entries and
 * executions each point back at ChecklistId, and the three collections at the end hold those rows
 * when loaded. ChecklistNumber and ChecklistName are the only required columns; everything else
 * may be null.
 */
namespace BriviTro.Models.AOL_MASTER_CHECKLIST
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ChecklistMaster", Schema = "dbo")]
    public class ChecklistMaster
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ChecklistId { get; set; }

        /// <summary>
        /// The = default! initializer only silences the non-nullable warning: a new instance still
        /// holds null here, which [Required] validation rejects until a value is set.
        /// </summary>
        [Required]
        [MaxLength(100)]
        public string ChecklistNumber { get; set; } = default!;

        [Required]
        [MaxLength(500)]
        public string ChecklistName { get; set; } = default!;

        [MaxLength(100)]
        public string? ChecklistType { get; set; }

        [MaxLength(100)]
        public string? Frequency { get; set; }

        /// <summary>
        /// [Column] maps the property to the SOPNumber column, whose casing differs from the
        /// property name.
        /// </summary>
        [Column("SOPNumber")]
        [MaxLength(100)]
        public string? Sopnumber { get; set; }

        [MaxLength(200)]
        public string? Department { get; set; }

        /// <summary>
        /// VersionNo is text, so comparing versions as strings orders "10" before "9".
        /// </summary>
        [MaxLength(50)]
        public string? VersionNo { get; set; }

        public DateTime? EffectiveDate { get; set; }

        [MaxLength(50)]
        public string? Status { get; set; }

        [MaxLength(100)]
        public string? CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        [MaxLength(100)]
        public string? ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [MaxLength(500)]
        public string? ExtraText1 { get; set; }

        [MaxLength(500)]
        public string? ExtraText2 { get; set; }

        [MaxLength(500)]
        public string? ExtraText3 { get; set; }

        [MaxLength(500)]
        public string? ExtraText4 { get; set; }

        public DateTime? ExtraDate1 { get; set; }

        public DateTime? ExtraDate2 { get; set; }

        public DateTime? ExtraDate3 { get; set; }

        public DateTime? ExtraDate4 { get; set; }

        /// <summary>
        /// These collections start as null, not empty, so code that adds to them must create the
        /// list first.
        /// </summary>
        public ICollection<ChecklistExecution>? ChecklistExecutions { get; set; }

        public ICollection<ChecklistItemMaster>? ChecklistItemMasters { get; set; }

        public ICollection<ChecklistMasterEquipment>? ChecklistMasterEquipments { get; set; }
    }
}
