/*
 * Maps one UPS reading of dbo.UPS_Daily_Checklist. It holds the unit's type, location, id and
 * capacity, then per-phase input and output values for R, Y and B, load figures, battery voltage,
 * frequency and temperature. The usual done-by / reviewed-by sign-off closes the row. All readings
 * are nullable decimals stored as entered.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Checklist2
{
    [Table("UPS_Daily_Checklist", Schema = "dbo")]
    public class UpsDailyChecklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("log_id")]
        public int LogId { get; set; }

        [Column("ups_type")]
        [MaxLength(50)]
        public string? UpsType { get; set; }

        [Column("location")]
        [MaxLength(100)]
        public string? Location { get; set; }

        [Column("id_number")]
        [MaxLength(50)]
        public string? IdNumber { get; set; }

        [Column("capacity")]
        public decimal? Capacity { get; set; }

        [Column("equipment_condition")]
        [MaxLength(20)]
        public string? EquipmentCondition { get; set; }

        [Column("checklist_date")]
        [Required]
        public DateTime ChecklistDate { get; set; }

        /// <summary>
        /// This text column is separate from the numeric FrequencyHz below, and the two are not
        /// cross-checked.
        /// </summary>
        [Column("frequency")]
        [MaxLength(20)]
        public string? Frequency { get; set; }

        /// <summary>
        /// This holds the time of day only. Together with ChecklistDate it places the reading, and
        /// an unset value is midnight.
        /// </summary>
        [Column("reading_time")]
        [Required]
        public TimeOnly ReadingTime { get; set; }

        /// <summary>
        /// Each phase has its own column (R, Y, B) for input, output, output current and output
        /// load; there is no per-phase child table.
        /// </summary>
        [Column("input_rn")]
        public decimal? InputRn { get; set; }

        [Column("input_yn")]
        public decimal? InputYn { get; set; }

        [Column("input_bn")]
        public decimal? InputBn { get; set; }

        [Column("output_rn")]
        public decimal? OutputRn { get; set; }

        [Column("output_yn")]
        public decimal? OutputYn { get; set; }

        [Column("output_bn")]
        public decimal? OutputBn { get; set; }

        [Column("output_current_r")]
        public decimal? OutputCurrentR { get; set; }

        [Column("output_current_y")]
        public decimal? OutputCurrentY { get; set; }

        [Column("output_current_b")]
        public decimal? OutputCurrentB { get; set; }

        [Column("output_load_r")]
        public decimal? OutputLoadR { get; set; }

        [Column("output_load_y")]
        public decimal? OutputLoadY { get; set; }

        [Column("output_load_b")]
        public decimal? OutputLoadB { get; set; }

        /// <summary>
        /// This value is stored as given. The class computes neither it nor LoadPercentage from the
        /// per-phase loads or Capacity, so any agreement between them depends on the code that
        /// fills the row.
        /// </summary>
        [Column("avg_output_load")]
        public decimal? AvgOutputLoad { get; set; }

        [Column("load_percentage")]
        public decimal? LoadPercentage { get; set; }

        [Column("battery_voltage")]
        public decimal? BatteryVoltage { get; set; }

        [Column("frequency_hz")]
        public decimal? FrequencyHz { get; set; }

        [Column("temperature")]
        public decimal? Temperature { get; set; }

        [Column("remark")]
        public string? Remark { get; set; }

        /// <summary>
        /// This column is named approve_status / ApproveStatus and has no length limit, unlike
        /// approval_status in the other two checklists, so code shared across checklist types must
        /// address it by this name.
        /// </summary>
        [Column("approve_status")]
        public string? ApproveStatus { get; set; }

        [Column("done_by")]
        [MaxLength(100)]
        public string? DoneBy { get; set; }

        [Column("done_datetime")]
        public DateTime? DoneDatetime { get; set; }

        [Column("reviewed_by")]
        [MaxLength(100)]
        public string? ReviewedBy { get; set; }

        [Column("reviewed_datetime")]
        public DateTime? ReviewedDatetime { get; set; }
    }
}
