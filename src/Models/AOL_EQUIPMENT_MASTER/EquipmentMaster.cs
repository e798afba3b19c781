/*
 * Maps one piece of lab equipment onto dbo.EquipmentMaster. A row holds where the equipment sits,
 * its identifiers, make and model, its calibration schedule, warranty, purchase and vendor
 * details, and an attached file stored in the row itself. Apart from Id, CreatedDate and
 * UpdatedDate, every property is nullable and none is marked Required. A record can therefore be
 * saved with any of its descriptive fields empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_EQUIPMENT_MASTER
{
    [Table("EquipmentMaster", Schema = "dbo")]
    public class EquipmentMaster
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The attribute pins the exact column name because the property's casing differs from it.
        /// </summary>
        [Column("CCFOrProjectOrRequirementId")]
        public string? CcforProjectOrRequirementId { get; set; }

        public string? SiteName { get; set; }
        public string? LocationArea { get; set; }
        public string? LabName { get; set; }
        public string? AssetNumber { get; set; }
        public string? SerialNumber { get; set; }
        public string? EquipmentName { get; set; }
        public string? EquipmentNumber { get; set; }
        public string? Make { get; set; }
        public string? Model { get; set; }
        public string? Specifications { get; set; }
        public DateTime? InstallationDate { get; set; }
        public string? Priority { get; set; }

        [Column("PMOrCalibrationRequired")]
        public string? PmorCalibrationRequired { get; set; }

        [Column("PMOrCalibrationType")]
        public string? PmorCalibrationType { get; set; }

        public string? Frequency { get; set; }

        /// <summary>
        /// Each period has a last-calibration date and a due date. Nothing in this class ties
        /// Frequency or PmorCalibrationType to which pair gets filled, so callers decide that.
        /// </summary>
        public DateTime? WeeklyCalibrationDate { get; set; }
        public DateTime? MonthlyCalibrationDate { get; set; }
        public DateTime? QuarterlyCalibrationDate { get; set; }
        public DateTime? HalfYearlyCalibrationDate { get; set; }
        public DateTime? YearlyCalibrationDate { get; set; }
        public DateTime? WeeklyCalibrationDue { get; set; }
        public DateTime? MonthlyCalibrationDue { get; set; }
        public DateTime? QuarterlyCalibrationDue { get; set; }
        public DateTime? HalfYearlyCalibrationDue { get; set; }
        public DateTime? YearlyCalibrationDue { get; set; }

        public string? WarrantyType { get; set; }
        public DateTime? WarrantyEndDate { get; set; }
        public DateTime? ExtendedWarrantyDate { get; set; }

        public string? PurchaseOrderNumber { get; set; }
        public string? VendorName { get; set; }
        public string? VendorEmail { get; set; }
        public string? VendorPhone { get; set; }

        /// <summary>
        /// Held as text rather than a bool, so the stored values are whatever callers write.
        /// </summary>
        public string? IsActive { get; set; }
        public string? Remarks { get; set; }
        public string? FileName { get; set; }
        public byte[]? FileData { get; set; }

        /// <summary>
        /// datetime2 accepts DateTime.MinValue (0001-01-01), which a non-nullable DateTime holds if
        /// it is never set. The older SQL Server datetime type starts at 1753 and would reject that
        /// value.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime CreatedDate { get; set; }
        public string? CreatedBy { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime UpdatedDate { get; set; }
        public string? UpdatedBy { get; set; }

        public string? ExtraInput1 { get; set; }
        public string? ExtraInput2 { get; set; }
        public string? ExtraInput3 { get; set; }
        public string? ExtraInput4 { get; set; }
        public string? ExtraInput5 { get; set; }

        public DateTime? ExtraDate1 { get; set; }
        public DateTime? ExtraDate2 { get; set; }
        public DateTime? ExtraDate3 { get; set; }
        public DateTime? ExtraDate4 { get; set; }
    }
}
