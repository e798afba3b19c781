/*
 * Maps dbo.projects_master, one row per project, keyed by an identity Id alongside the text
 * ProjectId that project_tasks and project_validation rows also carry. No navigation is declared,
 * so matching rows across these tables rests on equal ProjectId strings. Properties map to
 * snake_case columns through [Column] and fall into groups: identity and ownership,
 * classification, planned dates, budgets, status and risk, audit, and spare additional fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Project
{
    [Table("projects_master", Schema = "dbo")]
    public class ProjectsMaster
    {
        /// <summary>
        /// The database assigns Id on insert, while ProjectId is a separate value set by the
        /// caller, so the two need not match.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// [Required] rejects null, empty and whitespace-only text during validation and makes the
        /// column non-null, despite the string? type.
        /// </summary>
        [Column("project_id")][Required][MaxLength(255)]   public string? ProjectId { get; set; }
        [Column("project_title")][Required][MaxLength(255)]public string? ProjectTitle { get; set; }
        [Column("project_code")][MaxLength(100)]           public string? ProjectCode { get; set; }
        [Column("project_category")][MaxLength(100)]       public string? ProjectCategory { get; set; }
        [Column("location")][MaxLength(255)]               public string? Location { get; set; }
        [Column("requesting_department")][MaxLength(100)]  public string? RequestingDepartment { get; set; }
        [Column("requested_by")][MaxLength(100)]           public string? RequestedBy { get; set; }
        [Column("project_owner")][MaxLength(100)]          public string? ProjectOwner { get; set; }
        /// <summary>
        /// Description and Justification carry no MaxLength, so EF Core leaves their length
        /// unbounded, unlike the capped columns around them.
        /// </summary>
        [Column("description")]                            public string? Description { get; set; }
        [Column("justification")]                          public string? Justification { get; set; }
        [Column("vendor_name")][MaxLength(255)]            public string? VendorName { get; set; }
        /// <summary>
        /// One currency code of up to 10 characters applies to all three budget figures on the row,
        /// since the amounts carry no unit of their own.
        /// </summary>
        [Column("currency")][MaxLength(10)]                public string? Currency { get; set; }
        /// <summary>
        /// CapexOpex, GxpType and ProjectType are free text of up to 25 characters, and the model
        /// fixes no list of allowed values.
        /// </summary>
        [Column("capex_opex")][MaxLength(25)]              public string? CapexOpex { get; set; }
        [Column("gxp_type")][MaxLength(25)]                public string? GxpType { get; set; }
        [Column("change_control_number")][MaxLength(100)]  public string? ChangeControlNumber { get; set; }
        [Column("project_type")][MaxLength(25)]            public string? ProjectType { get; set; }

        /// <summary>
        /// Baseline and expected dates are independent nullable columns, and nothing here checks
        /// that an end follows its start, so a baseline end earlier than its start passes the
        /// model.
        /// </summary>
        [Column("baseline_start_date")]   public DateTime? BaselineStartDate { get; set; }
        [Column("baseline_end_date")]     public DateTime? BaselineEndDate { get; set; }
        [Column("expected_start_date")]   public DateTime? ExpectedStartDate { get; set; }
        [Column("expected_completion")]   public DateTime? ExpectedCompletion { get; set; }

        /// <summary>
        /// The estimated, approved and actual budgets are separate values, and none is derived from
        /// another. Null differs from 0: LINQ Sum over decimal? skips nulls, so budgets of null and
        /// 500 sum to 500.
        /// </summary>
        [Column("estimated_budget")]      public decimal? EstimatedBudget { get; set; }
        [Column("approved_budget")]       public decimal? ApprovedBudget { get; set; }
        [Column("actual_budget")]         public decimal? ActualBudget { get; set; }

        [Column("project_status")][MaxLength(25)]             public string? ProjectStatus { get; set; }
        [Column("priority")][MaxLength(25)]                   public string? Priority { get; set; }
        [Column("overall_completion_status")][MaxLength(25)]  public string? OverallCompletionStatus { get; set; }
        /// <summary>
        /// DelayFlag is text, not a bool, so any string of up to 25 characters passes, and nothing
        /// here computes it from the dates.
        /// </summary>
        [Column("delay_flag")][MaxLength(25)]                 public string? DelayFlag { get; set; }
        [Column("delay_reason")]                              public string? DelayReason { get; set; }
        [Column("risk_level")][MaxLength(25)]                 public string? RiskLevel { get; set; }
        [Column("risk_summary")]                              public string? RiskSummary { get; set; }

        /// <summary>
        /// The audit columns are plain nullable values, and nothing in this class fills CreatedAt
        /// or UpdatedAt, so they stay null unless set before saving.
        /// </summary>
        [Column("created_by")][MaxLength(100)] public string? CreatedBy { get; set; }
        [Column("created_at")]                 public DateTime? CreatedAt { get; set; }
        [Column("updated_by")][MaxLength(100)] public string? UpdatedBy { get; set; }
        [Column("updated_at")]                 public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Spare columns: three text fields capped at 225 characters and three nullable dates.
        /// </summary>
        [Column("additional_field1")][MaxLength(225)]  public string? AdditionalField1 { get; set; }
        [Column("additional_field2")][MaxLength(225)]  public string? AdditionalField2 { get; set; }
        [Column("additional_field3")][MaxLength(225)]  public string? AdditionalField3 { get; set; }
        [Column("additional_datetime1")]               public DateTime? AdditionalDatetime1 { get; set; }
        [Column("additional_datetime2")]               public DateTime? AdditionalDatetime2 { get; set; }
        [Column("additional_datetime3")]               public DateTime? AdditionalDatetime3 { get; set; }
    }
}
