/*
 * Maps dbo.ChecklistExecutionDetails. Each row joins one ChecklistExecution to one
 * ChecklistItemMaster through ExecutionId and ItemId, and carries free-text observation, remarks
 * and completion values.
 */
namespace BriviTro.Models.AOL_MASTER_CHECKLIST
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ChecklistExecutionDetails", Schema = "dbo")]
    public class ChecklistExecutionDetail
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DetailId { get; set; }

        /// <summary>
        /// An int can't be null, so [Required] never rejects it, and a forgotten ExecutionId or
        /// ItemId stays 0; both names match the keys of the navigations beside them.
        /// </summary>
        [Required]
        public int ExecutionId { get; set; }
        public ChecklistExecution? ChecklistExecution { get; set; }

        [Required]
        public int ItemId { get; set; }
        public ChecklistItemMaster? ChecklistItemMaster { get; set; }

        public string? Observation { get; set; }

        public string? Remarks { get; set; }

        /// <summary>
        /// Completed is text of up to 100 characters rather than a bool, so any string passes and
        /// the model gives no fixed set of values.
        /// </summary>
        [MaxLength(100)]
        public string? Completed { get; set; }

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
    }
}
