/*
 * Maps one use or movement of an inventory item onto dbo.Inventory_Usage. Rows are keyed by
 * UsageID and tied to an item only by the ItemCode string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Inventory
{
    [Table("Inventory_Usage", Schema = "dbo")]
    public class InventoryUsage
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("UsageID")]
        public int UsageId { get; set; }

        /// <summary>
        /// Required and limited to 100 characters, the same limit as item_code in ItemCodeMaster,
        /// so any code valid in one fits the other.
        /// </summary>
        [Required]
        [MaxLength(100)]
        public string ItemCode { get; set; }

        [Required]
        public DateTime UsageDate { get; set; }

        [MaxLength(50)]
        public string UsageType { get; set; }

        /// <summary>
        /// No precision is given, so the scale comes from the column or the framework default. For
        /// example, if the column is decimal(18,2), a quantity of 1.005 loses its third decimal
        /// place.
        /// </summary>
        public decimal? QuantityUsed { get; set; }

        [Column("UOM")]
        [MaxLength(50)]
        public string Uom { get; set; }

        public decimal? UnitCost { get; set; }

        /// <summary>
        /// Computed by the database. Values assigned here are not written on insert or update, and
        /// the stored result is read back after saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public decimal? TotalCost { get; set; }

        [MaxLength(255)]
        public string FromLocation { get; set; }

        [MaxLength(255)]
        public string ToLocation { get; set; }

        [MaxLength(100)]
        public string ReferenceDocNo { get; set; }

        [MaxLength(100)]
        public string UsedBy { get; set; }

        [MaxLength(100)]
        public string ApprovedBy { get; set; }

        [MaxLength(500)]
        public string Remarks { get; set; }

        [Column("custom_field_1")]
        [MaxLength(255)]
        public string CustomField1 { get; set; }

        [Column("custom_field_2")]
        [MaxLength(255)]
        public string CustomField2 { get; set; }

        [Column("custom_field_3")]
        [MaxLength(255)]
        public string CustomField3 { get; set; }

        [Column("custom_field_4")]
        [MaxLength(255)]
        public string CustomField4 { get; set; }

        [Column("custom_field_5")]
        [MaxLength(255)]
        public string CustomField5 { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? UpdatedOn { get; set; }
    }
}
