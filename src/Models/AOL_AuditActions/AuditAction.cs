/*
 * Entity class for the dbo.AuditActions table. Each row holds one audit finding with its owner,
 * location, risk classification, closure workflow, verification and follow-up investigation.
 * Attributes carry most of the mapping: the key, string column lengths and three column names
 * whose casing differs from the property names. Apart from the key, every property is nullable, so
 * a row can be saved with only Id set; CreatedOn then gets its value from the database default set
 * in AOL_AuditActionsContext.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_AuditActions
{
    [Table("AuditActions", Schema = "dbo")]
    public class AuditAction
    {
        /// <summary>
        /// DatabaseGeneratedOption.None means the database never generates Id. The caller must
        /// assign a unique value before saving; an unset Id is inserted as 0, so a second unset row
        /// collides with the first.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Required]
        public int Id { get; set; }

        /// <summary>
        /// MaxLength sets the column size, for example nvarchar(200). This class does not trim
        /// longer strings, so they fail when the database rejects them.
        /// </summary>
        [MaxLength(200)]
        public string? Organization { get; set; }

        [MaxLength(50)]
        public string? Site { get; set; }

        public DateTime? ActionDate { get; set; }

        [MaxLength(150)]
        public string? ResponsiblePerson { get; set; }

        /// <summary>
        /// Column keeps the database name ResponsibleSSO while the property is named
        /// ResponsibleSso; queries written in raw SQL must use the column name.
        /// </summary>
        [Column("ResponsibleSSO")]
        [MaxLength(50)]
        public string? ResponsibleSso { get; set; }

        [MaxLength(300)]
        public string? ActionTitle { get; set; }

        [MaxLength(100)]
        public string? AuditType { get; set; }

        [MaxLength(150)]
        public string? AuditTypeGroup { get; set; }

        [MaxLength(100)]
        public string? ActionType { get; set; }

        [MaxLength(100)]
        public string? ActionCategory { get; set; }

        [MaxLength(150)]
        public string? ActionCategoryGroup { get; set; }

        [MaxLength(200)]
        public string? ContractorName { get; set; }

        [MaxLength(100)]
        public string? ObservationType { get; set; }

        [MaxLength(200)]
        public string? PotentialIncidentModality { get; set; }

        [MaxLength(300)]
        public string? ImmediateCause { get; set; }

        [MaxLength(200)]
        public string? NatureOfRisk { get; set; }

        /// <summary>
        /// Without MaxLength, Specifics and the other long text fields map to nvarchar(max).
        /// </summary>
        public string? Specifics { get; set; }

        [MaxLength(100)]
        public string? WorldRegion { get; set; }

        [MaxLength(100)]
        public string? Country { get; set; }

        [MaxLength(100)]
        public string? SubSite { get; set; }

        [MaxLength(100)]
        public string? Zone { get; set; }

        [MaxLength(100)]
        public string? Area { get; set; }

        [MaxLength(100)]
        public string? RiskCategory { get; set; }

        [MaxLength(100)]
        public string? ClosureCategory { get; set; }

        public string? Observation { get; set; }

        public string? Action { get; set; }

        [Column("MultipleEmailCC")]
        public string? MultipleEmailCc { get; set; }

        [MaxLength(150)]
        public string? Auditor { get; set; }

        [MaxLength(50)]
        public string? ContactPhone { get; set; }

        public DateTime? DateClosed { get; set; }

        public string? WorkInProgressNotes { get; set; }

        public string? ClosureComment { get; set; }

        [MaxLength(150)]
        public string? ClosedBy { get; set; }

        [MaxLength(100)]
        public string? ActionStatus { get; set; }

        public DateTime? ClosureDueDate { get; set; }

        public DateTime? OriginalClosureDueDate { get; set; }

        [MaxLength(150)]
        public string? DueDateRequestApprover { get; set; }

        [MaxLength(100)]
        public string? ClosureVerificationStatus { get; set; }

        [MaxLength(150)]
        public string? ClosureVerificationBy { get; set; }

        public DateTime? ClosureVerifiedDate { get; set; }

        public string? ClosureVerificationComment { get; set; }

        [Column("CAPARequired")]
        [MaxLength(50)]
        public string? Caparequired { get; set; }

        public string? InvestigationDetails { get; set; }

        public string? RootCause { get; set; }

        public DateTime? EffectivityDate { get; set; }

        public string? EffectivityInformation { get; set; }

        [MaxLength(200)]
        public string? Reference { get; set; }

        [MaxLength(100)]
        public string? ReferenceId { get; set; }

        public string? UpdateHistory { get; set; }

        /// <summary>
        /// DaysOpen and DaysPastClosureDue are stored values; nothing in this class computes them
        /// from the dates.
        /// </summary>
        public int? DaysOpen { get; set; }

        public int? DaysPastClosureDue { get; set; }

        public DateTime? CreatedOn { get; set; }
    }
}
