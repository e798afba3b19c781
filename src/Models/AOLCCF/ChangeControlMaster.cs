/*
 * Maps one change-control record of dbo.Change_Control_Master as a single wide row that moves
 * through successive sign-off stages: initiation, department head review, DQA review, CFT review,
 * up to three extensions, final approval and closure. Each review stage repeats the same
 * assigned-to, status, reviewed-by, datetime and comments columns. Each extension slot repeats
 * required, justification, target date, approver and approval time. Every field except Id is
 * nullable, so a row can be saved as soon as it is started and filled in as stages are reached.
 * Statuses and flags are free strings, and nothing in the class checks their values or the order
 * in which stages are filled.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOLCCF
{
    [Table("Change_Control_Master", Schema = "dbo")]
    public class ChangeControlMaster
    {
        /// <summary>
        /// This key is a database-generated identity. CcfNumber below is a separate, nullable
        /// string that this class neither requires nor makes unique.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// ChangeControlAction rows carry the same CCF_Number column, and matching on this string
        /// is the only link, since no navigation property is declared on either side.
        /// </summary>
        [Column("CCF_Number")]
        public string? CcfNumber { get; set; }

        public string? Site { get; set; }

        [Column("Initiation_Department")]
        public string? InitiationDepartment { get; set; }

        [Column("Project_Name")]
        public string? ProjectName { get; set; }

        [Column("Reference_Number")]
        public string? ReferenceNumber { get; set; }

        [Column("Document_Title")]
        public string? DocumentTitle { get; set; }

        [Column("Change_Related_To")]
        public string? ChangeRelatedTo { get; set; }

        [Column("Change_Category")]
        public string? ChangeCategory { get; set; }

        [Column("Existing_Procedure")]
        public string? ExistingProcedure { get; set; }

        [Column("Proposed_Change")]
        public string? ProposedChange { get; set; }

        [Column("Change_Reason")]
        public string? ChangeReason { get; set; }

        [Column("Linked_Deviation_CAPA")]
        public string? LinkedDeviationCapa { get; set; }

        [Column("Initiator_Name")]
        public string? InitiatorName { get; set; }

        /// <summary>
        /// This column has no TypeName, unlike the review datetimes, so its SQL type comes from the
        /// provider's default mapping for DateTime.
        /// </summary>
        [Column("Initiator_Sign_Date")]
        public DateTime? InitiatorSignDate { get; set; }

        [Column("Initiator_Impact_Assessment")]
        public string? InitiatorImpactAssessment { get; set; }

        /// <summary>
        /// This group holds the department head stage: assignee, outcome, reviewer, time and
        /// comments. The DQA, CFT and final-approval groups below follow the same five-column
        /// pattern, so code written for one stage can be mirrored for the others.
        /// </summary>
        [Column("Dept_Head_Assigned_To")]
        public string? DeptHeadAssignedTo { get; set; }

        [Column("Dept_Head_Review_Status")]
        public string? DeptHeadReviewStatus { get; set; }

        [Column("Dept_Head_Reviewed_By")]
        public string? DeptHeadReviewedBy { get; set; }

        [Column("Dept_Head_Review_Datetime", TypeName = "datetime2")]
        public DateTime? DeptHeadReviewDatetime { get; set; }

        [Column("Dept_Head_Review_Comments")]
        public string? DeptHeadReviewComments { get; set; }

        [Column("DQA_Assigned_To")]
        public string? DqaAssignedTo { get; set; }

        [Column("DQA_Review_Status")]
        public string? DqaReviewStatus { get; set; }

        [Column("DQA_Reviewed_By")]
        public string? DqaReviewedBy { get; set; }

        [Column("DQA_Review_Datetime", TypeName = "datetime2")]
        public DateTime? DqaReviewDatetime { get; set; }

        [Column("DQA_Review_Comments")]
        public string? DqaReviewComments { get; set; }

        /// <summary>
        /// This flag is stored as a string rather than a bool, as are CftRequired, the
        /// Extension*Required fields and the closure checks, so callers decide which text counts as
        /// yes.
        /// </summary>
        [Column("Change_Implementable")]
        public string? ChangeImplementable { get; set; }

        /// <summary>
        /// CftRequired is not linked to the CFT columns in this class, so a row can hold CFT review
        /// data whatever this flag says.
        /// </summary>
        [Column("CFT_Required")]
        public string? CftRequired { get; set; }

        [Column("CFT_Assigned_To")]
        public string? CftAssignedTo { get; set; }

        [Column("CFT_Review_Status")]
        public string? CftReviewStatus { get; set; }

        [Column("CFT_Reviewed_By")]
        public string? CftReviewedBy { get; set; }

        [Column("CFT_Review_Datetime", TypeName = "datetime2")]
        public DateTime? CftReviewDatetime { get; set; }

        [Column("CFT_Decision")]
        public string? CftDecision { get; set; }

        [Column("CFT_Remarks")]
        public string? CftRemarks { get; set; }

        [Column("Change_Level")]
        public string? ChangeLevel { get; set; }

        /// <summary>
        /// The closure timeline is text, not a date or number, so it cannot be compared with
        /// ClosureDate without parsing.
        /// </summary>
        [Column("Closure_Timeline")]
        public string? ClosureTimeline { get; set; }

        [Column("Post_Implementation_Review")]
        public string? PostImplementationReview { get; set; }

        /// <summary>
        /// Extensions are three fixed column groups rather than a child table, so a fourth
        /// extension has nowhere to be stored without a schema change.
        /// </summary>
        [Column("Extension1_Required")]
        public string? Extension1Required { get; set; }

        [Column("Extension1_Justification")]
        public string? Extension1Justification { get; set; }

        /// <summary>
        /// Like ClosureDate, this target date uses the default DateTime mapping, while the approval
        /// time next to it names datetime2 explicitly.
        /// </summary>
        [Column("Extension1_Target_Date")]
        public DateTime? Extension1TargetDate { get; set; }

        [Column("Extension1_Approved_By")]
        public string? Extension1ApprovedBy { get; set; }

        [Column("Extension1_Approval_Datetime", TypeName = "datetime2")]
        public DateTime? Extension1ApprovalDatetime { get; set; }

        [Column("Extension2_Required")]
        public string? Extension2Required { get; set; }

        [Column("Extension2_Justification")]
        public string? Extension2Justification { get; set; }

        [Column("Extension2_Target_Date")]
        public DateTime? Extension2TargetDate { get; set; }

        [Column("Extension2_Approved_By")]
        public string? Extension2ApprovedBy { get; set; }

        [Column("Extension2_Approval_Datetime", TypeName = "datetime2")]
        public DateTime? Extension2ApprovalDatetime { get; set; }

        [Column("Extension3_Required")]
        public string? Extension3Required { get; set; }

        [Column("Extension3_Justification")]
        public string? Extension3Justification { get; set; }

        [Column("Extension3_Target_Date")]
        public DateTime? Extension3TargetDate { get; set; }

        [Column("Extension3_Approved_By")]
        public string? Extension3ApprovedBy { get; set; }

        [Column("Extension3_Approval_Datetime", TypeName = "datetime2")]
        public DateTime? Extension3ApprovalDatetime { get; set; }

        [Column("Final_Approval_Assigned_To")]
        public string? FinalApprovalAssignedTo { get; set; }

        [Column("Final_Approval_Status")]
        public string? FinalApprovalStatus { get; set; }

        [Column("Final_Approval_Reviewed_By")]
        public string? FinalApprovalReviewedBy { get; set; }

        [Column("Final_Approval_Review_Datetime", TypeName = "datetime2")]
        public DateTime? FinalApprovalReviewDatetime { get; set; }

        [Column("Final_Approval_Comments")]
        public string? FinalApprovalComments { get; set; }

        [Column("Initiator_Closing_Comments")]
        public string? InitiatorClosingComments { get; set; }

        [Column("Documents_Updated")]
        public string? DocumentsUpdated { get; set; }

        [Column("Training_Completed")]
        public string? TrainingCompleted { get; set; }

        [Column("Closed_Within_Timeline")]
        public string? ClosedWithinTimeline { get; set; }

        [Column("Delay_Justification")]
        public string? DelayJustification { get; set; }

        [Column("Final_DQA_Comments")]
        public string? FinalDqaComments { get; set; }

        [Column("Final_Conclusion")]
        public string? FinalConclusion { get; set; }

        /// <summary>
        /// ClosureDate is set separately from WorkflowStatus, and nothing here keeps the two
        /// consistent.
        /// </summary>
        [Column("Closure_Date")]
        public DateTime? ClosureDate { get; set; }

        /// <summary>
        /// This is the free-text state of the whole record. The per-stage status columns are
        /// separate and are not derived from it.
        /// </summary>
        [Column("Workflow_Status")]
        public string? WorkflowStatus { get; set; }

        /// <summary>
        /// CreatedDate and LastUpdatedDate are plain nullable properties with no default declared
        /// here, so they stay null unless the saving code sets them.
        /// </summary>
        [Column("Created_Date", TypeName = "datetime2")]
        public DateTime? CreatedDate { get; set; }

        [Column("Last_Updated_Date", TypeName = "datetime2")]
        public DateTime? LastUpdatedDate { get; set; }
    }
}
