/*
 * Defines three record types, each mapped to its own dbo table: daily detector checks, temperature
 * and CO2 logs for refrigerators, freezers and incubators, and diesel tank readings. They share
 * one pattern: a required checklist identifier and date, the readings themselves, a free remark,
 * and paired done-by and reviewed-by name and timestamp fields that are nullable, so each sign-off
 * can stay empty until recorded. The types declare no navigation properties to one another.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist
{
    [Table("Daily_Checklist_Detector", Schema = "dbo")]
    public class DailyChecklistDetector
    {
        /// <summary>
        /// Identity key assigned by the database on insert; ChecklistId is the business identifier,
        /// and this class declares no uniqueness rule for it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        [Column("Checklist_ID")]
        public string ChecklistId { get; set; } = null!;

        /// <summary>
        /// [Required] on a non-nullable DateTime never fails, because the value cannot be null; an
        /// unset date is DateTime.MinValue.
        /// </summary>
        [Required]
        [Column("Checklist_Date")]
        public DateTime ChecklistDate { get; set; }

        [MaxLength(100)]
        [Column("Detector_Type")]
        public string? DetectorType { get; set; }

        [Required]
        [MaxLength(50)]
        [Column("ID_Number")]
        public string IdNumber { get; set; } = null!;

        [MaxLength(100)]
        public string? Location { get; set; }

        [MaxLength(100)]
        [Column("O2_Working_Status")]
        public string? O2WorkingStatus { get; set; }

        /// <summary>
        /// Each reading is a nullable decimal paired with a text working status, so a sensor can be
        /// logged with a status and no reading; no precision or scale is declared here.
        /// </summary>
        [Column("O2_Reading")]
        public decimal? O2Reading { get; set; }

        [MaxLength(100)]
        [Column("LEL_Working_Status")]
        public string? LelWorkingStatus { get; set; }

        [Column("LEL_Reading")]
        public decimal? LelReading { get; set; }

        [MaxLength(100)]
        [Column("CO2_Working_Status")]
        public string? Co2WorkingStatus { get; set; }

        [Column("CO2_Reading")]
        public decimal? Co2Reading { get; set; }

        [MaxLength(100)]
        [Column("H2_Working_Status")]
        public string? H2WorkingStatus { get; set; }

        [Column("H2_Reading")]
        public decimal? H2Reading { get; set; }

        [MaxLength(50)]
        public string? Status { get; set; }

        public string? Remark { get; set; }

        [MaxLength(100)]
        [Column("Done_By_Name")]
        public string? DoneByName { get; set; }

        [Column("Done_By_Timestamp")]
        public DateTime? DoneByTimestamp { get; set; }

        /// <summary>
        /// Maps to a column named Commends, separate from Remark, with no length limit declared.
        /// </summary>
        public string? Commends { get; set; }

        [MaxLength(100)]
        [Column("Reviewed_By_Name")]
        public string? ReviewedByName { get; set; }

        [Column("Reviewed_By_Timestamp")]
        public DateTime? ReviewedByTimestamp { get; set; }
    }

    [Table("Daily_Checklist_Refrigerator_Freezer_Incubator", Schema = "dbo")]
    public class DailyChecklistRefrigeratorFreezerIncubator
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        [Column("Checklist_ID")]
        public string ChecklistId { get; set; } = null!;

        [Required]
        [MaxLength(50)]
        [Column("Equipment_Name")]
        public string EquipmentName { get; set; } = null!;

        [MaxLength(50)]
        [Column("Equipment_ID")]
        public string? EquipmentId { get; set; }

        [MaxLength(50)]
        [Column("Equipment_Condition")]
        public string? EquipmentCondition { get; set; }

        [Required]
        [Column("Checklist_Date")]
        public DateTime ChecklistDate { get; set; }

        /// <summary>
        /// Frequency and time slot are required text, so rows for the same equipment and date
        /// differ only by these strings; nothing here stops two rows sharing the same slot.
        /// </summary>
        [Required]
        [MaxLength(50)]
        [Column("Frequency_Interval")]
        public string FrequencyInterval { get; set; } = null!;

        [Required]
        [MaxLength(50)]
        [Column("Time_Slot")]
        public string TimeSlot { get; set; } = null!;

        [Column("Room_Temperature")]
        public decimal? RoomTemperature { get; set; }

        [Column("Temp_Reading")]
        public decimal? TempReading { get; set; }

        [Column("CO2_Reading")]
        public decimal? Co2Reading { get; set; }

        public string? Remark { get; set; }

        [MaxLength(100)]
        [Column("Done_By_Name")]
        public string? DoneByName { get; set; }

        [Column("Done_By_Timestamp")]
        public DateTime? DoneByTimestamp { get; set; }

        [MaxLength(100)]
        [Column("Reviewed_By_Name")]
        public string? ReviewedByName { get; set; }

        [Column("Reviewed_By_Timestamp")]
        public DateTime? ReviewedByTimestamp { get; set; }
    }

    [Table("DieselTankMonitoring", Schema = "dbo")]
    public class DieselTankMonitoring
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        [Column("Checklist_ID")]
        public string ChecklistId { get; set; } = null!;

        [Required]
        [MaxLength(50)]
        [Column("Tank_ID")]
        public string TankId { get; set; } = null!;

        /// <summary>
        /// Capacity and level are required non-nullable decimals, so an unset value is 0 rather
        /// than null, and the class does not check that the level stays within the capacity.
        /// </summary>
        [Required]
        [Column("Tank_Capacity")]
        public decimal TankCapacity { get; set; }

        [Required]
        [Column("Log_Date")]
        public DateTime LogDate { get; set; }

        [Required]
        [MaxLength(50)]
        [Column("Time_Slot")]
        public string TimeSlot { get; set; } = null!;

        /// <summary>
        /// TimeOnly keeps the clock time apart from LogDate, so a full timestamp needs both fields
        /// combined.
        /// </summary>
        [Required]
        [Column("Log_Time")]
        public TimeOnly LogTime { get; set; }

        [Required]
        [Column("Tank_Level")]
        public decimal TankLevel { get; set; }

        /// <summary>
        /// The three outcome fields are required short text of up to 20 characters, not booleans;
        /// allowed values are not checked here.
        /// </summary>
        [Required]
        [MaxLength(20)]
        [Column("Tank_Level_Within_Limit")]
        public string TankLevelWithinLimit { get; set; } = null!;

        [Required]
        [MaxLength(20)]
        [Column("Leaks_Identified")]
        public string LeaksIdentified { get; set; } = null!;

        [Required]
        [MaxLength(20)]
        [Column("Abnormality_Identified")]
        public string AbnormalityIdentified { get; set; } = null!;

        public string? Remark { get; set; }

        [MaxLength(100)]
        [Column("Done_By")]
        public string? DoneBy { get; set; }

        [Column("Done_Date_Time")]
        public DateTime? DoneDateTime { get; set; }

        [MaxLength(100)]
        [Column("Reviewed_By")]
        public string? ReviewedBy { get; set; }

        [Column("Reviewed_Date_Time")]
        public DateTime? ReviewedDateTime { get; set; }
    }
}
