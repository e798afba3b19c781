/*
 * Maps one row of dbo.Change_Control_Actions to an entity class. Each row holds one action with
 * its owner, target and completion dates, and an optional attached file. It then holds an
 * acceptance block and an approval block, each with a status, a person, a date and remarks. The
 * row carries a CCF_Number string but declares no navigation property or foreign key, so it is
 * tied to a change-control master row only by queries that match that string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOLCCF
{
    [Table("Change_Control_Actions", Schema = "dbo")]
    public class ChangeControlAction
    {
        /// <summary>
        /// The database fills in this identity key on insert, so new instances leave it at 0.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// [Required] marks the column non-nullable in the model, yet the null! initialiser means a
        /// new instance still holds null until the caller sets it.
        /// </summary>
        [Column("CCF_Number")]
        [Required]
        public string CcfNumber { get; set; } = null!;

        [Column("Action_Description")]
        public string? ActionDescription { get; set; }

        [Column("Responsible_Department")]
        public string? ResponsibleDepartment { get; set; }

        [Column("Responsible_Person")]
        public string? ResponsiblePerson { get; set; }

        [Column("Target_Date")]
        public DateTime? TargetDate { get; set; }

        [Column("Completion_Date")]
        public DateTime? CompletionDate { get; set; }

        /// <summary>
        /// This property and AttachmentFile have no Column attribute, so each maps to a column
        /// named exactly as the property.
        /// </summary>
        public string? AttachmentFileName { get; set; }

        /// <summary>
        /// The whole file is stored in the row, so any query that loads full entities pulls the
        /// bytes along with the other columns.
        /// </summary>
        public byte[]? AttachmentFile { get; set; }

        [Column("Action_Status")]
        public string? ActionStatus { get; set; }

        [Column("Accepted_By")]
        public string? AcceptedBy { get; set; }

        [Column("Acceptance_Status")]
        public string? AcceptanceStatus { get; set; }

        [Column("Acceptance_Date", TypeName = "datetime2")]
        public DateTime? AcceptanceDate { get; set; }

        [Column("Acceptance_Remarks")]
        public string? AcceptanceRemarks { get; set; }

        [Column("Approver_Name")]
        public string? ApproverName { get; set; }

        [Column("Approval_Role")]
        public string? ApprovalRole { get; set; }

        [Column("Approval_Status")]
        public string? ApprovalStatus { get; set; }

        [Column("Approval_Comments")]
        public string? ApprovalComments { get; set; }

        [Column("Approval_Date", TypeName = "datetime2")]
        public DateTime? ApprovalDate { get; set; }

        [Column("Created_Date", TypeName = "datetime2")]
        public DateTime? CreatedDate { get; set; }

        [Column("Last_Updated_Date", TypeName = "datetime2")]
        public DateTime? LastUpdatedDate { get; set; }
    }
}
