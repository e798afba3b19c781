/*
 * Maps three record types onto the dbo tables project_approvals, project_closure and
 * project_documents. Each type has a database-generated integer Id and a required ProjectId and
 * ProjectTitle. No foreign keys or navigation properties are declared, so rows for the same
 * project are linked only by equal ProjectId strings. ProjectApproval holds three feasibility
 * verdicts, six approver name/date pairs and overall statuses. ProjectClosure holds final figures
 * and sign-off, and ProjectDocument holds a file's bytes inline. Status strings get C# initial
 * values ("Pending", "In Progress", "Active") on construction, so inserted rows carry them without
 * any database default.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Project
{
    // ===============================
    // 1️⃣ PROJECT APPROVALS MODEL
    // ===============================
    [Table("project_approvals", Schema = "dbo")]
    public class ProjectApproval
    {
        /// <summary>
        /// Identity column: the database assigns the value on insert, so a new object's Id stays 0
        /// until saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// [Required] rejects empty strings by default, so the string.Empty initialiser keeps the
        /// property non-null but still fails validation until a real project id is set.
        /// </summary>
        [Column("project_id"), Required, MaxLength(255)]
        public string ProjectId { get; set; } = string.Empty;

        [Column("project_title"), Required, MaxLength(255)]
        public string ProjectTitle { get; set; } = string.Empty;

        /// <summary>
        /// Each of the three feasibility verdicts starts as "Pending" and is a free string of up to
        /// 100 characters; no allowed-value list is declared.
        /// </summary>
        [Column("technical_feasibility"), MaxLength(100)]
        public string TechnicalFeasibility { get; set; } = "Pending";

        [Column("space_feasibility"), MaxLength(100)]
        public string SpaceFeasibility { get; set; } = "Pending";

        [Column("utility_feasibility"), MaxLength(100)]
        public string UtilityFeasibility { get; set; } = "Pending";

        [Column("feasibility_comments")]
        public string? FeasibilityComments { get; set; }

        /// <summary>
        /// Nullable decimal, so an unset budget is stored as NULL rather than zero.
        /// </summary>
        [Column("budget_estimate")]
        public decimal? BudgetEstimate { get; set; }

        [Column("timeline_estimate"), MaxLength(100)]
        public string? TimelineEstimate { get; set; }

        /// <summary>
        /// Set independently of the three verdicts above; nothing in this class derives it from
        /// them, and its 25-character limit is tighter than theirs.
        /// </summary>
        [Column("feasibility_status"), MaxLength(25)]
        public string FeasibilityStatus { get; set; } = "Pending";

        // Approvals
        [Column("dept_approved_by"), MaxLength(100)]
        public string? DeptApprovedBy { get; set; }

        /// <summary>
        /// Each approval stage is a name/date pair with no rule tying the two, so a name may be
        /// stored without a date or the reverse.
        /// </summary>
        [Column("dept_approved_date")]
        public DateTime? DeptApprovedDate { get; set; }

        [Column("eng_approved_by"), MaxLength(100)]
        public string? EngApprovedBy { get; set; }

        [Column("eng_approved_date")]
        public DateTime? EngApprovedDate { get; set; }

        [Column("qa_approved_by"), MaxLength(100)]
        public string? QaApprovedBy { get; set; }

        [Column("qa_approved_date")]
        public DateTime? QaApprovedDate { get; set; }

        [Column("safety_approved_by"), MaxLength(100)]
        public string? SafetyApprovedBy { get; set; }

        [Column("safety_approved_date")]
        public DateTime? SafetyApprovedDate { get; set; }

        [Column("finance_approved_by"), MaxLength(100)]
        public string? FinanceApprovedBy { get; set; }

        [Column("finance_approved_date")]
        public DateTime? FinanceApprovedDate { get; set; }

        [Column("mgmt_approved_by"), MaxLength(100)]
        public string? MgmtApprovedBy { get; set; }

        [Column("mgmt_approved_date")]
        public DateTime? MgmtApprovedDate { get; set; }

        /// <summary>
        /// Not computed from the six stage dates; it changes only when assigned directly.
        /// </summary>
        [Column("approval_status"), MaxLength(25)]
        public string ApprovalStatus { get; set; } = "Pending";

        /// <summary>
        /// No MaxLength, so the reason text is unbounded.
        /// </summary>
        [Column("rejection_reason")]
        public string? RejectionReason { get; set; }
    }

    // ===============================
    // 2️⃣ PROJECT CLOSURE MODEL
    // ===============================
    [Table("project_closure", Schema = "dbo")]
    public class ProjectClosure
    {
        /// <summary>
        /// Database-assigned identity, as in ProjectApproval.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Same required rule as ProjectApproval: empty strings fail validation.
        /// </summary>
        [Column("project_id"), Required, MaxLength(255)]
        public string ProjectId { get; set; } = string.Empty;

        [Column("project_title"), Required, MaxLength(255)]
        public string ProjectTitle { get; set; } = string.Empty;

        [Column("closure_summary")]
        public string? ClosureSummary { get; set; }

        [Column("lessons_learned")]
        public string? LessonsLearned { get; set; }

        [Column("final_cost")]
        public decimal? FinalCost { get; set; }

        /// <summary>
        /// Stored as given; this class does not compute it from FinalCost or any budget figure.
        /// </summary>
        [Column("cost_variance")]
        public decimal? CostVariance { get; set; }

        [Column("manager_approved_by"), MaxLength(100)]
        public string? ManagerApprovedBy { get; set; }

        [Column("manager_approval_date")]
        public DateTime? ManagerApprovalDate { get; set; }

        /// <summary>
        /// Nullable with a non-null initial value: a new object holds "In Progress", but explicitly
        /// assigning null stores NULL.
        /// </summary>
        [Column("closure_status"), MaxLength(50)]
        public string? ClosureStatus { get; set; } = "In Progress";

        [Column("closure_date")]
        public DateTime? ClosureDate { get; set; }

        [Column("project_rating"), MaxLength(50)]
        public string? ProjectRating { get; set; }

        [Column("client_feedback")]
        public string? ClientFeedback { get; set; }
        /// <summary>
        /// Generic spare text slots capped at 225 characters.
        /// </summary>
        [Column("additional_field2"), MaxLength(225)] 
        public string? AdditionalField2 { get; set; }
        [Column("additional_field3"), MaxLength(225)]
        public string? AdditionalField3 { get; set; }
        /// <summary>
        /// Generic spare date slots with no fixed meaning in this class.
        /// </summary>
        [Column("additional_datetime1")]
        public DateTime? AdditionalDatetime1 { get; set; }
        [Column("additional_datetime2")]
        public DateTime? AdditionalDatetime2 { get; set; }
    }

    // ===============================
    // 3️⃣ PROJECT DOCUMENTS MODEL
    // ===============================
    [Table("project_documents", Schema = "dbo")]
    public class ProjectDocument
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("project_id"), Required, MaxLength(255)]
        public string ProjectId { get; set; } = string.Empty;

        [Column("project_title"), Required, MaxLength(255)]
        public string ProjectTitle { get; set; } = string.Empty;

        [Column("document_type"), MaxLength(100)]
        public string? DocumentType { get; set; }

        /// <summary>
        /// The whole file is held in the row, so loading a ProjectDocument loads its full contents.
        /// </summary>
        [Column("document")]
        public byte[]? Document { get; set; }

        [Column("document_name"), MaxLength(255)]
        public string? DocumentName { get; set; }

        /// <summary>
        /// Kept as text, so ordering is by string: "10" sorts before "9".
        /// </summary>
        [Column("version"), MaxLength(50)]
        public string? Version { get; set; }

        /// <summary>
        /// New documents start as "Active".
        /// </summary>
        [Column("status"), MaxLength(50)]
        public string? Status { get; set; } = "Active";

        [Column("uploaded_by"), MaxLength(100)]
        public string? UploadedBy { get; set; }

        /// <summary>
        /// Nullable and not set automatically; it stays null unless assigned.
        /// </summary>
        [Column("uploaded_at")]
        public DateTime? UploadedAt { get; set; }

        [Column("remarks")]
        public string? Remarks { get; set; }
    }
}
