/*
 * Maps dbo.ChecklistExecution rows. Each row points at one ChecklistMaster and one
 * ChecklistMasterEquipment through integer keys, and lists its ChecklistExecutionDetail rows in
 * the collection at the end.
 */
namespace BriviTro.Models.AOL_MASTER_CHECKLIST
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ChecklistExecution", Schema = "dbo")]
    public class ChecklistExecution
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ExecutionId { get; set; }

        /// <summary>
        /// An int can't be null, so [Required] has no effect here: an unset ChecklistId stays 0 and
        /// still passes validation. Its name matches ChecklistMaster's key, which lets EF Core's
        /// naming convention pair it with the navigation below as the foreign key.
        /// </summary>
        [Required]
        public int ChecklistId { get; set; }
        public ChecklistMaster? ChecklistMaster { get; set; }

        /// <summary>
        /// The execution reaches a checklist both through ChecklistId above and through this
        /// equipment row's own ChecklistId, and the class does not tie the two values together.
        /// </summary>
        [Required]
        public int ChecklistEquipmentId { get; set; }
        public ChecklistMasterEquipment? ChecklistMasterEquipment { get; set; }

        [MaxLength(100)]
        public string? ExecutionNumber { get; set; }

        [MaxLength(100)]
        public string? PerformedBy { get; set; }

        public DateTime? PerformedDate { get; set; }

        public string? Remarks { get; set; }

        [MaxLength(100)]
        public string? ApprovedBy { get; set; }

        public DateTime? ApprovedDate { get; set; }

        [MaxLength(50)]
        public string? ApprovalStatus { get; set; }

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

        /// <summary>
        /// Null until loaded or assigned; each ChecklistExecutionDetail points back here through
        /// its ExecutionId.
        /// </summary>
        public ICollection<ChecklistExecutionDetail>? ChecklistExecutionDetails { get; set; }
    }
}
