/*
 * Maps dbo.project_tasks, one row per task, keyed by an identity Id. A task is tied to its project
 * only by the ProjectId and ProjectTitle strings, with no navigation declared. Each property maps
 * to a snake_case column through [Column], planned and actual dates and hours sit side by side,
 * and status, progress and issues are free text or unconstrained numbers.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Project
{
    [Table("project_tasks", Schema = "dbo")]
    public class ProjectTask
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column("project_id")][Required][MaxLength(255)]   public string? ProjectId { get; set; }
        [Column("project_title")][Required][MaxLength(255)]public string? ProjectTitle { get; set; }
        [Column("task_name")][MaxLength(255)]              public string? TaskName { get; set; }
        [Column("work_type")][MaxLength(50)]               public string? WorkType { get; set; }
        [Column("assigned_to")][MaxLength(100)]            public string? AssignedTo { get; set; }
        [Column("supervisor")][MaxLength(100)]             public string? Supervisor { get; set; }
        /// <summary>
        /// DependencyTask is text of up to 50 characters rather than a key, so nothing in the model
        /// checks that it names an existing task.
        /// </summary>
        [Column("dependency_task")][MaxLength(50)]         public string? DependencyTask { get; set; }
        [Column("milestone_flag")][MaxLength(50)]          public string? MilestoneFlag { get; set; }
        /// <summary>
        /// TaskSequence is a string, so ordering by it sorts "10" before "2".
        /// </summary>
        [Column("task_sequence")][MaxLength(50)]           public string? TaskSequence { get; set; }

        [Column("start_date")]     public DateTime? StartDate { get; set; }
        [Column("due_date")]       public DateTime? DueDate { get; set; }
        [Column("actual_end_date")]public DateTime? ActualEndDate { get; set; }

        /// <summary>
        /// Planned and actual hours are separate nullable decimals, and nothing here derives one
        /// from the other or from the dates.
        /// </summary>
        [Column("estimated_hours")] public decimal? EstimatedHours { get; set; }
        [Column("actual_hours")]    public decimal? ActualHours { get; set; }

        [Column("status")][MaxLength(50)]             public string? Status { get; set; }
        /// <summary>
        /// No range is declared, so values below 0 or above 100 pass the model's validation.
        /// </summary>
        [Column("completion_percentage")]             public int? CompletionPercentage { get; set; }
        [Column("delay_reason")]                      public string? DelayReason { get; set; }
        [Column("issue_log")]                         public string? IssueLog { get; set; }

        [Column("additional_field2")][MaxLength(225)]  public string? AdditionalField2 { get; set; }
        [Column("additional_field3")][MaxLength(225)]  public string? AdditionalField3 { get; set; }
        [Column("additional_datetime1")]               public DateTime? AdditionalDatetime1 { get; set; }
        [Column("additional_datetime2")]               public DateTime? AdditionalDatetime2 { get; set; }
    }
}
