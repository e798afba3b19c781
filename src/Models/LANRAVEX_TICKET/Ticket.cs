/*
 * Maps one row of dbo.Tickets, a work ticket covering who logged it, contact and site details,
 * equipment, permit and CCF requirements, priority, assignment, progress timestamps, closure notes
 * and spares used. Attachments are stored inline as byte arrays, each paired with a file name, so
 * loading a ticket loads its files. Apart from Id, CreatedAt and UpdatedAt, every field is
 * nullable. Statuses, priority and the yes/no "Required" flags are free strings with no length
 * limit or allowed-value list declared here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_TICKET;

[Table("Tickets", Schema = "dbo")]
public class Ticket
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// Separate from the identity Id; no uniqueness or format is declared for it.
    /// </summary>
    public string?   TicketNumber         { get; set; }
    public string?   LoggedBy             { get; set; }

    /// <summary>
    /// Non-nullable and not set by this class, so an unassigned value is DateTime.MinValue, which
    /// datetime2 can store.
    /// </summary>
    [Column(TypeName = "datetime2")]
    public DateTime  CreatedAt            { get; set; }

    [Column(TypeName = "datetime2")]
    public DateTime  UpdatedAt            { get; set; }

    public string?   ContactPerson        { get; set; }
    public string?   ContactNumber        { get; set; }
    public string?   SiteName             { get; set; }
    public string?   WorkType             { get; set; }
    public string?   WorkLocation         { get; set; }
    public string?   EquipmentId          { get; set; }
    public string?   EquipmentMake        { get; set; }
    public string?   EquipmentModel       { get; set; }
    /// <summary>
    /// Held as a string rather than a bool, so any text is accepted.
    /// </summary>
    public string?   WorkPermitRequired           { get; set; }
    public string?   WorkPermitReferenceNumber    { get; set; }
    public byte[]?   WorkPermitAttachment         { get; set; }
    public string?   WorkPermitAttachmentFileName { get; set; }

    /// <summary>
    /// The CCF properties use different casing from their columns, so each one is mapped
    /// explicitly.
    /// </summary>
    [Column("CCFRequired")]
    public string?   Ccfrequired          { get; set; }

    [Column("CCFReferenceNumber")]
    public string?   CcfreferenceNumber   { get; set; }

    [Column("CCFAttachment")]
    public byte[]?   Ccfattachment        { get; set; }

    [Column("CCFAttachmentFileName")]
    public string?   CcfattachmentFileName { get; set; }

    public string?   Priority             { get; set; }
    public string?   DepartmentName       { get; set; }
    public string?   TicketTitle          { get; set; }
    public string?   WorkDescription      { get; set; }
    /// <summary>
    /// No TypeName is given here, unlike the datetime2 fields, so the column type follows the
    /// provider's default mapping.
    /// </summary>
    public DateTime? TargetCompletionDate { get; set; }
    public string?   ClearanceStatus      { get; set; }

    [Column(TypeName = "datetime2")]
    public DateTime? ClearanceDateTime    { get; set; }

    public string?   TicketStatus         { get; set; }
    public string?   ReopenOption         { get; set; }
    public string?   AssignedTo           { get; set; }

    [Column(TypeName = "datetime2")]
    public DateTime? WorkStartTime        { get; set; }

    public string?   WorkCompletionRemarks { get; set; }
    public string?   HoldRemarks           { get; set; }
    public string?   ResolutionSummary     { get; set; }
    public string?   AdditionalRemarks     { get; set; }

    [Column(TypeName = "datetime2")]
    public DateTime? WorkEndTime          { get; set; }

    /// <summary>
    /// Like TargetCompletionDate, it uses the default date mapping rather than datetime2.
    /// </summary>
    public DateTime? CompletedDate        { get; set; }
    public string?   AttachmentFileName   { get; set; }
    public byte[]?   AttachmentFile       { get; set; }
    public string?   Commands             { get; set; }
    public string?   SparesUsed           { get; set; }
    public string?   ItemCodeOrItemName   { get; set; }
    public string?   SpareDescription     { get; set; }
    /// <summary>
    /// One quantity and one cost per ticket; nothing here multiplies them into a total.
    /// </summary>
    public int?      SpareQuantity        { get; set; }
    public decimal?  SpareCost            { get; set; }
}
