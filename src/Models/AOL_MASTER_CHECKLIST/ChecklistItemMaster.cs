/*
 * Maps dbo.ChecklistItemMaster, the items of one ChecklistMaster linked through ChecklistId. Each
 * item lists in its collection the ChecklistExecutionDetail rows that reference it by ItemId.
 */
namespace BriviTro.Models.AOL_MASTER_CHECKLIST
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ChecklistItemMaster", Schema = "dbo")]
    public class ChecklistItemMaster
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ItemId { get; set; }

        [Required]
        public int ChecklistId { get; set; }
        public ChecklistMaster? ChecklistMaster { get; set; }

        /// <summary>
        /// SequenceNo is nullable and no unique rule is declared here, so two items of one
        /// checklist can share a number or have none.
        /// </summary>
        public int? SequenceNo { get; set; }

        public string? CheckPoints { get; set; }

        [MaxLength(50)]
        public string? ResponseType { get; set; }

        /// <summary>
        /// IsMandatory is a three-state bool?, where null is neither true nor false, so a test like
        /// IsMandatory == true treats null the same as false.
        /// </summary>
        public bool? IsMandatory { get; set; }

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

        public ICollection<ChecklistExecutionDetail>? ChecklistExecutionDetails { get; set; }
    }
}
