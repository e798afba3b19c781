/*
 * Entity for one row of AOL_Project.ProjectValidation, which tracks a project's installation, FAT,
 * SAT, validation and commissioning statuses, their reports, and who completed the work and when.
 * ProjectValidationValidator declares no FluentValidation rules. Rule checks live in
 * ProjectValidationExtensions as static methods, one per stage. Each method tests its own fields
 * and returns a Result: failure carries one "X is required." line per missing field, and success
 * carries none. The methods share no state, so callers may run them in any order or on their own.
 */
using BriviTro.Constants;
using FluentValidation;
using FluentValidation.Results;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Project
{
    /// <summary>
    /// Maps the class to the ProjectValidation table in the AOL_Project schema.
    /// </summary>
    [Table("ProjectValidation", Schema = "AOL_Project")]
    public class ProjectValidation
    {
        [Key]
        [Required]
        public int Id { get; set; }

        /// <summary>
        /// Stored as a string of up to 255 characters, not as an integer key.
        /// </summary>
        [MaxLength(255), Required]
        public string ProjectId { get; set; }

        [MaxLength(255)]
        public string ProjectTitle { get; set; }

        [MaxLength(50)]
        public string InstallationStatus { get; set; }

        [MaxLength(255)]
        public string InstallationReport { get; set; }

        [MaxLength(50)]
        public string FatRequired { get; set; }

        [MaxLength(50)]
        public string FatStatus { get; set; }

        [MaxLength(255)]
        public string FatReport { get; set; }

        [MaxLength(50)]
        public string SatRequired { get; set; }

        [MaxLength(50)]
        public string SatStatus { get; set; }

        [MaxLength(255)]
        public string SatReport { get; set; }

        [MaxLength(50)]
        public string ValidationStatus { get; set; }

        [MaxLength(255)]
        public string ValidationReport { get; set; }

        [MaxLength(50)]
        public string CommissioningStatus { get; set; }

        [MaxLength(255)]
        public string CommissioningReport { get; set; }

        [MaxLength(100)]
        public string CompletedBy { get; set; }

        public DateTime? CompletedDate { get; set; }

        /// <summary>
        /// Each additional text field allows up to 225 characters.
        /// </summary>
        [MaxLength(225)]
        public string? AdditionalField2 { get; set; }

        [MaxLength(225)]
        public string? AdditionalField3 { get; set; }

        public DateTime? AdditionalDatetime1 { get; set; }

        public DateTime? AdditionalDatetime2 { get; set; }

    }

    /// <summary>
    /// With no rules in its constructor, this validator accepts every instance.
    /// </summary>
    public class ProjectValidationValidator : AbstractValidator<ProjectValidation>
    {
        public ProjectValidationValidator()
        {
        }
    }

    public class ProjectValidationExtensions : ValidationBase
    {
        /// <summary>
        /// Checks the three setup fields. A field that is null, empty or only whitespace counts as
        /// missing. For example, InstallationStatus "  ", FatRequired null and SatRequired "Yes"
        /// give a failure with the text "InstallationStatus is required.\nFatRequired is
        /// required.\n". A null record throws NullReferenceException at the first property read.
        /// </summary>
        public static Result ValidateProjectSetup(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.InstallationStatus))
                validationtext += "InstallationStatus is required.\n";
            if (string.IsNullOrWhiteSpace(projectValidation.FatRequired))
                validationtext += "FatRequired is required.\n";
            if (string.IsNullOrWhiteSpace(projectValidation.SatRequired))
                validationtext += "SatRequired is required.\n";



            // validationtext ends up non-blank only when at least one check appended a message, so
            // this test decides between failure and success.
            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Passes only when InstallationReport holds non-whitespace text.
        /// </summary>
        public static Result ValidateInstalationReportEvidence(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.InstallationReport))
                validationtext += "InstallationReport is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Passes only when FatReport holds non-whitespace text. FatRequired is not consulted here.
        /// </summary>
        public static Result ValidateFATEvidence(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.FatReport))
                validationtext += "FatReport is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Passes only when SatReport holds non-whitespace text. SatRequired is not consulted here.
        /// </summary>
        public static Result ValidateSATEvidence(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.SatReport))
                validationtext += "SatReport is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Passes only when ValidationReport holds non-whitespace text.
        /// </summary>
        public static Result ValidatValidationEvidence(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.ValidationReport))
                validationtext += "ValidationReport is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Passes only when CommissioningReport holds non-whitespace text.
        /// </summary>
        public static Result ValidateCommissioningEvidence(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.CommissioningReport))
                validationtext += "CommissioningReport is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }

        /// <summary>
        /// Both fields are checked independently. A blank CompletedBy together with a null
        /// CompletedDate yields two message lines in a single failure.
        /// </summary>
        public static Result ValidateInstallationCompletion(ProjectValidation projectValidation)
        {
            var validationtext = "";

            if (string.IsNullOrWhiteSpace(projectValidation.CompletedBy))
                validationtext += "CompletedBy is required.\n";

            // Any date value passes, because only null counts as missing.
            if (projectValidation.CompletedDate == null)
                validationtext += "CompletedDate is required.\n";

            if (!string.IsNullOrWhiteSpace(validationtext))
                return Result.BuildFailure(validationtext);
            else
                return Result.BuildSuccess();
        }
    }
}
