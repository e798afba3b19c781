/*
 * Maps one deviation record to a row of dbo.Deviation_Master_Table through data-annotation
 * attributes, keeping every stage of its handling in a single wide row instead of child tables.
 * Fields come in repeating groups: initiation details, impact checks, a block per review stage
 * (assignee, status, reviewer, timestamp, comments), three identically shaped extension blocks,
 * and closure details, followed by the overall workflow status and audit dates. Nothing in the
 * class enforces the order in which these groups are filled, so any sequencing lives in the code
 * that reads and writes the record.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Deviation
{
    [Table("Deviation_Master_Table", Schema = "dbo")]
    public class DeviationMasterTable
    {
        /// <summary>
        /// Identity column: the database assigns the value on insert, so new instances should leave
        /// it at 0 and read the generated value back after saving.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Declared non-nullable with null! only to satisfy the compiler, so callers must set it
        /// before saving; [Required] rejects null or empty text during validation and MaxLength
        /// caps it at 50 characters.
        /// </summary>
        [Required]
        [MaxLength(50)]
        [Column("Deviation_Number")]
        public string DeviationNumber { get; set; } = null!;

        /// <summary>
        /// No Column attribute, so this maps to a column named Site, while most other properties
        /// rename explicitly to underscored column names.
        /// </summary>
        [MaxLength(100)]
        public string? Site { get; set; }

        /// <summary>
        /// Date columns without a TypeName take the provider's default date type, unlike the review
        /// timestamps below that pin datetime2, so the two groups may be stored with different
        /// column types.
        /// </summary>
        [Column("Deviation_Occurred_Date")]
        public DateTime? DeviationOccurredDate { get; set; }

        [Column("Deviation_Identified_Date")]
        public DateTime? DeviationIdentifiedDate { get; set; }

        [MaxLength(100)]
        [Column("Initiator_Department")]
        public string? InitiatorDepartment { get; set; }

        [MaxLength(200)]
        [Column("Change_Related_To")]
        public string? ChangeRelatedTo { get; set; }

        /// <summary>
        /// Remark, description and action columns declare no MaxLength, so no length limit is set
        /// here for them.
        /// </summary>
        [Column("Change_Related_Remark")]
        public string? ChangeRelatedRemark { get; set; }

        [MaxLength(100)]
        [Column("Reference_Type")]
        public string? ReferenceType { get; set; }

        [Column("Reference_Remark")]
        public string? ReferenceRemark { get; set; }

        [Column("Deviation_Description")]
        public string? DeviationDescription { get; set; }

        [Column("Immediate_Action_Taken")]
        public string? ImmediateActionTaken { get; set; }

        [MaxLength(100)]
        [Column("Initiated_By")]
        public string? InitiatedBy { get; set; }

        [Column("Initiated_Sign_Date")]
        public DateTime? InitiatedSignDate { get; set; }

        [MaxLength(100)]
        [Column("Preliminary_Assigned_To")]
        public string? PreliminaryAssignedTo { get; set; }

        [MaxLength(50)]
        [Column("Preliminary_Review_Status")]
        public string? PreliminaryReviewStatus { get; set; }

        [MaxLength(100)]
        [Column("Preliminary_Reviewed_By")]
        public string? PreliminaryReviewedBy { get; set; }

        /// <summary>
        /// Review timestamps declare datetime2 explicitly; the HOD, DQA, CFT and CAPA groups repeat
        /// this assigned-to, status, reviewed-by, date-time shape, so a change to one stage's
        /// columns leaves the others untouched.
        /// </summary>
        [Column("Preliminary_Review_DateTime", TypeName = "datetime2")]
        public DateTime? PreliminaryReviewDateTime { get; set; }

        [Column("Review_Document_Details")]
        public string? ReviewDocumentDetails { get; set; }

        /// <summary>
        /// Ten-character fields like this hold short answers as text rather than booleans, each
        /// paired with a remark column; no set of allowed values is checked here, so any text up to
        /// 10 characters is accepted.
        /// </summary>
        [MaxLength(10)]
        [Column("Equipment_Impact")]
        public string? EquipmentImpact { get; set; }

        [Column("Equipment_Impact_Remark")]
        public string? EquipmentImpactRemark { get; set; }

        [MaxLength(10)]
        [Column("Calibration_Maintenance_Check")]
        public string? CalibrationMaintenanceCheck { get; set; }

        [Column("Calibration_Remark")]
        public string? CalibrationRemark { get; set; }

        [MaxLength(10)]
        [Column("Document_Impact")]
        public string? DocumentImpact { get; set; }

        [Column("Document_Impact_Remark")]
        public string? DocumentImpactRemark { get; set; }

        [MaxLength(10)]
        [Column("Additional_Testing_Required")]
        public string? AdditionalTestingRequired { get; set; }

        [Column("Additional_Testing_Remark")]
        public string? AdditionalTestingRemark { get; set; }

        [MaxLength(10)]
        [Column("Validation_Impact")]
        public string? ValidationImpact { get; set; }

        [Column("Validation_Impact_Details")]
        public string? ValidationImpactDetails { get; set; }

        [Column("Others_Remark")]
        public string? OthersRemark { get; set; }

        [Column("Root_Cause_Initial")]
        public string? RootCauseInitial { get; set; }

        [MaxLength(100)]
        [Column("Impact_Assessment_By")]
        public string? ImpactAssessmentBy { get; set; }

        [Column("Impact_Assessment_Sign_Date")]
        public DateTime? ImpactAssessmentSignDate { get; set; }

        [MaxLength(100)]
        [Column("HOD_Assigned_To")]
        public string? HodAssignedTo { get; set; }

        [MaxLength(50)]
        [Column("HOD_Review_Status")]
        public string? HodReviewStatus { get; set; }

        [MaxLength(100)]
        [Column("HOD_Reviewed_By")]
        public string? HodReviewedBy { get; set; }

        [Column("HOD_Review_DateTime", TypeName = "datetime2")]
        public DateTime? HodReviewDateTime { get; set; }

        [Column("HOD_Comments")]
        public string? HodComments { get; set; }

        [MaxLength(100)]
        [Column("DQA_Assigned_To")]
        public string? DqaAssignedTo { get; set; }

        [MaxLength(50)]
        [Column("DQA_Review_Status")]
        public string? DqaReviewStatus { get; set; }

        [MaxLength(100)]
        [Column("DQA_Reviewed_By")]
        public string? DqaReviewedBy { get; set; }

        [Column("DQA_Review_DateTime", TypeName = "datetime2")]
        public DateTime? DqaReviewDateTime { get; set; }

        /// <summary>
        /// Sits in the DQA group and follows the same short-answer-plus-remark pairing as the
        /// impact checks, with an unbounded reference column beside it.
        /// </summary>
        [MaxLength(10)]
        [Column("Similar_Deviation")]
        public string? SimilarDeviation { get; set; }

        [Column("Similar_Deviation_Reference")]
        public string? SimilarDeviationReference { get; set; }

        [Column("DQA_Comments")]
        public string? DqaComments { get; set; }

        /// <summary>
        /// Initial and final categorization are separate 50-character columns, so the first value
        /// stays on the record after the final one is set.
        /// </summary>
        [MaxLength(50)]
        [Column("Initial_Categorization")]
        public string? InitialCategorization { get; set; }

        [MaxLength(10)]
        [Column("Investigation_Required")]
        public string? InvestigationRequired { get; set; }

        [MaxLength(100)]
        [Column("DQA_Head_Name")]
        public string? DqaHeadName { get; set; }

        [Column("DQA_Head_Sign_Date")]
        public DateTime? DqaHeadSignDate { get; set; }

        [Column("Root_Cause_Final")]
        public string? RootCauseFinal { get; set; }

        [Column("Risk_Impact_Assessment")]
        public string? RiskImpactAssessment { get; set; }

        [MaxLength(100)]
        [Column("Initiator_HOD_Name")]
        public string? InitiatorHodName { get; set; }

        [Column("Initiator_HOD_Sign_Date")]
        public DateTime? InitiatorHodSignDate { get; set; }

        [MaxLength(10)]
        [Column("CFT_Required")]
        public string? CftRequired { get; set; }

        /// <summary>
        /// CFT assignee and reviewer allow 255 characters, wider than the 100 used by the other
        /// stages' name fields.
        /// </summary>
        [MaxLength(255)]
        [Column("CFT_Assigned_To")]
        public string? CftAssignedTo { get; set; }

        [MaxLength(50)]
        [Column("CFT_Review_Status")]
        public string? CftReviewStatus { get; set; }

        [MaxLength(255)]
        [Column("CFT_Reviewed_By")]
        public string? CftReviewedBy { get; set; }

        [Column("CFT_Review_DateTime", TypeName = "datetime2")]
        public DateTime? CftReviewDateTime { get; set; }

        [Column("CFT_Comments")]
        public string? CftComments { get; set; }

        [MaxLength(10)]
        [Column("CAPA_Required")]
        public string? CapaRequired { get; set; }

        [MaxLength(50)]
        [Column("CAPA_Review_Status")]
        public string? CapaReviewStatus { get; set; }

        [MaxLength(100)]
        [Column("CAPA_Reviewed_By")]
        public string? CapaReviewedBy { get; set; }

        [Column("CAPA_Review_DateTime", TypeName = "datetime2")]
        public DateTime? CapaReviewDateTime { get; set; }

        [MaxLength(10)]
        [Column("Investigation_Adequate")]
        public string? InvestigationAdequate { get; set; }

        [Column("Further_Investigation_Details")]
        public string? FurtherInvestigationDetails { get; set; }

        [Column("Further_Investigation_Review")]
        public string? FurtherInvestigationReview { get; set; }

        [MaxLength(50)]
        [Column("Final_Categorization")]
        public string? FinalCategorization { get; set; }

        [Column("Final_DQA_Comments")]
        public string? FinalDqaComments { get; set; }

        [MaxLength(100)]
        [Column("Investigation_CAPA_Approved_By")]
        public string? InvestigationCapaApprovedBy { get; set; }

        [Column("Investigation_CAPA_Approval_Date")]
        public DateTime? InvestigationCapaApprovalDate { get; set; }

        /// <summary>
        /// Extension blocks 1 to 3 have identical fields and there is no collection, so adding a
        /// fourth extension means adding new columns and properties.
        /// </summary>
        [MaxLength(10)]
        [Column("Extension1_Required")]
        public string? Extension1Required { get; set; }

        [Column("Extension1_Justification")]
        public string? Extension1Justification { get; set; }

        [Column("Extension1_Target_Date")]
        public DateTime? Extension1TargetDate { get; set; }

        [MaxLength(100)]
        [Column("Extension1_Approved_By")]
        public string? Extension1ApprovedBy { get; set; }

        [Column("Extension1_Approval_DateTime", TypeName = "datetime2")]
        public DateTime? Extension1ApprovalDateTime { get; set; }

        [MaxLength(10)]
        [Column("Extension2_Required")]
        public string? Extension2Required { get; set; }

        [Column("Extension2_Justification")]
        public string? Extension2Justification { get; set; }

        [Column("Extension2_Target_Date")]
        public DateTime? Extension2TargetDate { get; set; }

        [MaxLength(100)]
        [Column("Extension2_Approved_By")]
        public string? Extension2ApprovedBy { get; set; }

        [Column("Extension2_Approval_DateTime", TypeName = "datetime2")]
        public DateTime? Extension2ApprovalDateTime { get; set; }

        [MaxLength(10)]
        [Column("Extension3_Required")]
        public string? Extension3Required { get; set; }

        [Column("Extension3_Justification")]
        public string? Extension3Justification { get; set; }

        [Column("Extension3_Target_Date")]
        public DateTime? Extension3TargetDate { get; set; }

        [MaxLength(100)]
        [Column("Extension3_Approved_By")]
        public string? Extension3ApprovedBy { get; set; }

        [Column("Extension3_Approval_DateTime", TypeName = "datetime2")]
        public DateTime? Extension3ApprovalDateTime { get; set; }

        [MaxLength(10)]
        [Column("Closed_Within_Timeline")]
        public string? ClosedWithinTimeline { get; set; }

        [Column("Final_Closure_Remark")]
        public string? FinalClosureRemark { get; set; }

        [MaxLength(100)]
        [Column("Closure_By")]
        public string? ClosureBy { get; set; }

        [Column("Closure_Date")]
        public DateTime? ClosureDate { get; set; }

        /// <summary>
        /// Free text of up to 50 characters rather than an enum; this class does not limit which
        /// status values are stored.
        /// </summary>
        [MaxLength(50)]
        [Column("Workflow_Status")]
        public string? WorkflowStatus { get; set; }

        /// <summary>
        /// Non-nullable with no default set here, so if the writer never assigns it the value is
        /// DateTime.MinValue.
        /// </summary>
        [Column("Created_Date", TypeName = "datetime2")]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Nullable, so a record that has not been updated since creation can carry null here.
        /// </summary>
        [Column("Last_Updated_Date", TypeName = "datetime2")]
        public DateTime? LastUpdatedDate { get; set; }
    }
}
