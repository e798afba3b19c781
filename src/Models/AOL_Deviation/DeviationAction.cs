/*
 * Maps one corrective action raised against a deviation onto dbo.Deviation_Actions. Its only link
 * to the deviation is the text DeviationNumber, with no declared relation. Each row holds the
 * action plus an acceptance stage and an approval stage as flat columns, so a row keeps only one
 * acceptance outcome and one approval outcome. The status fields are free text with no fixed set
 * of values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Deviation
{
    [Table("Deviation_Actions", Schema = "dbo")]
    public class DeviationAction
    {
        /// <summary>
        /// Identity column: the database assigns the value on insert, so a new object keeps 0 here
        /// until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Required, with a 50-character limit. Nothing here makes it unique, so several action
        /// rows can share one deviation number.
        /// </summary>
        [Column("Deviation_Number")]
        [Required]
        [MaxLength(50)]
        public string DeviationNumber { get; set; }

        [Column("Action_Description")]
        [Required]
        public string ActionDescription { get; set; }

        [Column("Responsible_Department")]
        [MaxLength(100)]
        public string ResponsibleDepartment { get; set; }

        [Column("Responsible_Person")]
        [MaxLength(100)]
        public string ResponsiblePerson { get; set; }

        [Column("Target_Date")]
        public DateTime? TargetDate { get; set; }

        [Column("Completion_Date")]
        public DateTime? CompletionDate { get; set; }

        [Column("Action_Status")]
        [MaxLength(50)]
        public string ActionStatus { get; set; }

        [Column("Accepted_By")]
        [MaxLength(100)]
        public string AcceptedBy { get; set; }

        [Column("Acceptance_Status")]
        [MaxLength(50)]
        public string AcceptanceStatus { get; set; }

        [Column("Acceptance_Date")]
        public DateTime? AcceptanceDate { get; set; }

        [Column("Acceptance_Remarks")]
        public string AcceptanceRemarks { get; set; }

        [Column("Approver_Name")]
        [MaxLength(100)]
        public string ApproverName { get; set; }

        [Column("Approval_Role")]
        [MaxLength(50)]
        public string ApprovalRole { get; set; }

        [Column("Approval_Status")]
        [MaxLength(50)]
        public string ApprovalStatus { get; set; }

        [Column("Approval_Comments")]
        public string ApprovalComments { get; set; }

        [Column("Approval_Date")]
        public DateTime? ApprovalDate { get; set; }

        /// <summary>
        /// With no Column attribute, this maps to a column named AttachmentFileName. The file bytes
        /// below sit in the same row and load with the rest of the entity.
        /// </summary>
        [MaxLength(255)]
        public string AttachmentFileName { get; set; }

        public byte[] AttachmentFile { get; set; }

        /// <summary>
        /// datetime2 accepts 0001-01-01, the value a non-nullable DateTime holds if it is never
        /// set.
        /// </summary>
        [Column("Created_Date", TypeName = "datetime2")]
        public DateTime CreatedDate { get; set; }

        [Column("Last_Updated_Date", TypeName = "datetime2")]
        public DateTime? LastUpdatedDate { get; set; }
    }
}
