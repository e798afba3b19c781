/*
 * Maps one row of dbo.RoomMonitoringLog for Entity Framework. A row is a dated entry with an
 * optional reading time, room temperatures, air and nitrogen pressures, and done-by and
 * reviewed-by sign-offs. Unlike the feeder checklist, ChecklistId here is required and capped at
 * 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist
{
    [Table("RoomMonitoringLog", Schema = "dbo")]
    public class RoomMonitoringLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The = null! only silences the nullable warning. A new object still holds null until this
        /// is set, and Required validation rejects that.
        /// </summary>
        [Column("Checklist_ID")]
        [Required]
        [MaxLength(50)]
        public string ChecklistId { get; set; } = null!;

        [Column("Log_Date")]
        [Required]
        public DateTime LogDate { get; set; }

        [Column("Reading_Type")]
        [MaxLength(50)]
        public string? ReadingType { get; set; }

        /// <summary>
        /// Location, Status and Remarks have no Column attribute, so each maps to a column with the
        /// property's own name.
        /// </summary>
        [MaxLength(100)]
        public string? Location { get; set; }

        [Column("Room_Name")]
        [MaxLength(100)]
        public string? RoomName { get; set; }

        [Column("Frequency_Interval")]
        [MaxLength(10)]
        public string? FrequencyInterval { get; set; }

        [Column("Time_Slot")]
        [Required]
        [MaxLength(50)]
        public string TimeSlot { get; set; } = null!;

        /// <summary>
        /// The nullable TimeOnly keeps only a clock time; the day is held in LogDate.
        /// </summary>
        [Column("Reading_Time")]
        public TimeOnly? ReadingTime { get; set; }

        [MaxLength(50)]
        public string? Status { get; set; }

        [Column("Room_Temp")]
        public decimal? RoomTemp { get; set; }

        [Column("Avg_Temp")]
        public decimal? AvgTemp { get; set; }

        [Column("Compressed_Air_Pressure")]
        public decimal? CompressedAirPressure { get; set; }

        [Column("Nitrogen_Pressure")]
        public decimal? NitrogenPressure { get; set; }

        public string? Remarks { get; set; }

        [Column("Done_By")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        [Column("Done_Date")]
        public DateTime? DoneDate { get; set; }

        [Column("Reviewed_By")]
        [MaxLength(100)]
        public string? ReviewedBy { get; set; }

        [Column("Reviewed_Date")]
        public DateTime? ReviewedDate { get; set; }
    }
}
