/*
 * Maps one certificate record of dbo.Certificates, which keeps the uploaded file's bytes and name
 * in the row together with its title, type, status and upload details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Certificate
{
    [Table("Certificates", Schema = "dbo")]
    public class Certificate
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// This business identifier is kept apart from the identity Id. It is required and capped
        /// at 255 characters, but nothing here makes it unique.
        /// </summary>
        [Column("certificate_id")]
        [Required]
        [MaxLength(255)]
        public string CertificateId { get; set; } = null!;

        /// <summary>
        /// The equipment and instrument ids are both optional and independent, so a certificate may
        /// name either, both or neither.
        /// </summary>
        [Column("equipment_id")]
        [MaxLength(255)]
        public string? EquipmentId { get; set; }

        [Column("instrument_id")]
        [MaxLength(255)]
        public string? InstrumentId { get; set; }

        [Column("title")]
        [Required]
        [MaxLength(255)]
        public string Title { get; set; } = null!;

        [Column("document_type")]
        [MaxLength(100)]
        public string? DocumentType { get; set; }

        /// <summary>
        /// The full file content lives in the row. DocumentName and DocumentType describe it, but
        /// nothing checks them against the bytes.
        /// </summary>
        [Column("document")]
        public byte[]? Document { get; set; }

        [Column("document_name")]
        [MaxLength(255)]
        public string? DocumentName { get; set; }

        [Column("status")]
        [MaxLength(50)]
        public string? Status { get; set; }

        [Column("uploaded_by")]
        [MaxLength(100)]
        public string? UploadedBy { get; set; }

        [Column("uploaded_at")]
        public DateTime? UploadedAt { get; set; }

        [Column("remarks")]
        public string? Remarks { get; set; }
    }
}
