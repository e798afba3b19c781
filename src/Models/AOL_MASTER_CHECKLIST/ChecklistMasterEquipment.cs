/*
 * Maps dbo.ChecklistMasterEquipment: equipment entries attached to one ChecklistMaster by
 * ChecklistId, with their own frequency and PM dates. ChecklistExecution rows reference them
 * through ChecklistEquipmentId, and the collection at the end holds those executions when loaded.
 */
namespace BriviTro.Models.AOL_MASTER_CHECKLIST
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ChecklistMasterEquipment", Schema = "dbo")]
    public class ChecklistMasterEquipment
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ChecklistEquipmentId { get; set; }

        /// <summary>
        /// [Required] can't reject an int, so an unset ChecklistId stays 0. Its name matches
        /// ChecklistMaster's key, which fits EF Core's foreign-key naming convention.
        /// </summary>
        [Required]
        public int ChecklistId { get; set; }
        public ChecklistMaster? ChecklistMaster { get; set; }

        [MaxLength(100)]
        public string? EquipmentCode { get; set; }

        [MaxLength(500)]
        public string? EquipmentName { get; set; }

        [MaxLength(100)]
        public string? EquipmentType { get; set; }

        [MaxLength(200)]
        public string? Department { get; set; }

        [MaxLength(300)]
        public string? Location { get; set; }

        /// <summary>
        /// This Frequency is a separate column from ChecklistMaster.Frequency, and nothing in the
        /// model keeps the two in step.
        /// </summary>
        [MaxLength(100)]
        public string? Frequency { get; set; }

        /// <summary>
        /// [Column] maps Pmdate and NextPmdate to the PMDate and NextPMDate columns. NextPmdate is
        /// stored rather than derived from Pmdate and Frequency, so nothing here recomputes it when
        /// either one changes.
        /// </summary>
        [Column("PMDate")]
        public DateTime? Pmdate { get; set; }

        [Column("NextPMDate")]
        public DateTime? NextPmdate { get; set; }

        [MaxLength(100)]
        public string? CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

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

        public ICollection<ChecklistExecution>? ChecklistExecutions { get; set; }
    }
}
