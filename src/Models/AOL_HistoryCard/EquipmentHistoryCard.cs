/*
 * Maps one logged activity on a piece of equipment onto dbo.Equipment_History_Card. The
 * equipment's name, serial number, plant, department and location are copied into each row rather
 * than referenced.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_HistoryCard
{
    [Table("Equipment_History_Card", Schema = "dbo")]
    public class EquipmentHistoryCard
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// A text key of up to 100 characters with no declared relation. It is not checked against
        /// EquipmentMaster, whose Id is an int.
        /// </summary>
        [MaxLength(100)]
        public string EquipmentId { get; set; }

        [MaxLength(250)]
        public string EquipmentName { get; set; }

        [MaxLength(150)]
        public string SerialNumber { get; set; }

        [MaxLength(100)]
        public string ActivityType { get; set; }

        [MaxLength(100)]
        public string ReferenceNo { get; set; }

        public string Description { get; set; }

        [MaxLength(150)]
        public string Plant { get; set; }

        [MaxLength(150)]
        public string Department { get; set; }

        [MaxLength(250)]
        public string Location { get; set; }

        [MaxLength(250)]
        public string VendorName { get; set; }

        [MaxLength(250)]
        public string ServiceEngineer { get; set; }

        public DateTime? ExtraDate1 { get; set; }
        public DateTime? ExtraDate { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Only a creator name is stored for the insert, with no creation time, while edits record
        /// both ModifiedBy and ModifiedAt.
        /// </summary>
        [MaxLength(100)]
        public string CreatedBy { get; set; }

        public DateTime? ActivityDate { get; set; }

        [MaxLength(100)]
        public string ModifiedBy { get; set; }

        public DateTime? ModifiedAt { get; set; }
    }
}
