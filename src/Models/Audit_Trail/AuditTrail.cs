/*
 * Maps one row of dbo.AuditTrail, recording a single change: the entry touched, the action type,
 * optionally the field with its old and new values, and who made it, in what role, why, from which
 * machine and address, and when. The key is a long identity, so the row count can go past the int
 * range. EntryId, ActionType and ChangedBy are required but initialised to empty strings, which
 * [Required] validation rejects until they are set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.Audit_Trail
{
    [Table("AuditTrail", Schema = "dbo")]
    public class AuditTrail
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Column("entry_id")]
        [Required, MaxLength(255)]
        public string EntryId { get; set; } = string.Empty;

        [Column("action_type")]
        [Required, MaxLength(50)]
        public string ActionType { get; set; } = string.Empty;

        [Column("field_name")]
        [MaxLength(255)]
        public string? FieldName { get; set; }

        /// <summary>
        /// Old and new values have no length limit, so any value rendered as text fits.
        /// </summary>
        [Column("old_value")]
        public string? OldValue { get; set; }

        [Column("new_value")]
        public string? NewValue { get; set; }

        [Column("changed_by")]
        [Required, MaxLength(100)]
        public string ChangedBy { get; set; } = string.Empty;

        [Column("user_role")]
        [MaxLength(100)]
        public string? UserRole { get; set; }

        [Column("electronic_signature")]
        [MaxLength(255)]
        public string? ElectronicSignature { get; set; }

        [Column("reason_for_change")]
        public string? ReasonForChange { get; set; }

        [Column("system_name")]
        [MaxLength(255)]
        public string? SystemName { get; set; }

        [Column("machine_name")]
        [MaxLength(255)]
        public string? MachineName { get; set; }

        [Column("ip_address")]
        [MaxLength(100)]
        public string? IpAddress { get; set; }

        /// <summary>
        /// Non-nullable and not set by the class, so an unassigned timestamp is DateTime.MinValue;
        /// datetime2 can store that value, whereas the older datetime type cannot.
        /// </summary>
        [Column("event_timestamp", TypeName = "datetime2")]
        public DateTime EventTimestamp { get; set; }
    }
}
