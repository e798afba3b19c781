/*
 * Maps one row of dbo.project_validation, which holds a project's installation, FAT, SAT,
 * validation and commissioning outcomes side by side. Each outcome is a free-text status of up to
 * 50 characters plus a report of up to 255. A row names its project only through the ProjectId and
 * ProjectTitle strings, and the class declares no navigation to another entity, so any link to a
 * project row rests on equal text values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Project
{
    [Table("project_validation", Schema = "dbo")]
    public class ProjectValidation
    {
        /// <summary>
        /// The database assigns Id on insert, so a new instance keeps 0 here until EF Core reads
        /// the generated value back after saving.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// On a nullable string, [Required] makes the column non-null for EF Core, and validation
        /// rejects null, empty or whitespace-only text such as "  "; the ? only changes what the
        /// compiler warns about.
        /// </summary>
        [Column("project_id")][Required][MaxLength(255)]   public string? ProjectId { get; set; }
        [Column("project_title")][Required][MaxLength(255)]public string? ProjectTitle { get; set; }

        [Column("installation_status")][MaxLength(50)]     public string? InstallationStatus { get; set; }
        [Column("installation_report")][MaxLength(255)]    public string? InstallationReport { get; set; }
        [Column("fat_required")][MaxLength(50)]            public string? FatRequired { get; set; }
        [Column("fat_status")][MaxLength(50)]              public string? FatStatus { get; set; }
        [Column("fat_report")][MaxLength(255)]             public string? FatReport { get; set; }
        [Column("sat_required")][MaxLength(50)]            public string? SatRequired { get; set; }
        [Column("sat_status")][MaxLength(50)]              public string? SatStatus { get; set; }
        [Column("sat_report")][MaxLength(255)]             public string? SatReport { get; set; }
        [Column("validation_status")][MaxLength(50)]       public string? ValidationStatus { get; set; }
        [Column("validation_report")][MaxLength(255)]      public string? ValidationReport { get; set; }
        [Column("commissioning_status")][MaxLength(50)]    public string? CommissioningStatus { get; set; }
        [Column("commissioning_report")][MaxLength(255)]   public string? CommissioningReport { get; set; }

        /// <summary>
        /// CompletedBy and CompletedDate are independent nullable columns, and nothing here
        /// requires one when the other is set.
        /// </summary>
        [Column("completed_by")][MaxLength(100)] public string? CompletedBy { get; set; }
        [Column("completed_date")]               public DateTime? CompletedDate { get; set; }

        [Column("additional_field2")][MaxLength(225)] public string? AdditionalField2 { get; set; }
        [Column("additional_field3")][MaxLength(225)] public string? AdditionalField3 { get; set; }
        [Column("additional_datetime1")]              public DateTime? AdditionalDatetime1 { get; set; }
        [Column("additional_datetime2")]              public DateTime? AdditionalDatetime2 { get; set; }
    }
}
