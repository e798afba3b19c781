/*
 * Maps one entry of the item catalogue onto dbo.item_code_master, giving every property an
 * explicit snake_case column name. A row holds identity, classification, supplier, stock-planning,
 * pricing and status data. Nothing in the class links these values: it does not recalculate stock
 * from InventoryUsage rows, and it does not check the min, max and reorder figures against each
 * other.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.AOL_Inventory
{
    [Table("item_code_master", Schema = "dbo")]
    public class ItemCodeMaster
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id")]
        public int Id { get; set; }

        /// <summary>
        /// The only required text field. No unique index is declared here, so this model does not
        /// block duplicate item codes.
        /// </summary>
        [Column("item_code")]
        [Required]
        [MaxLength(100)]
        public string ItemCode { get; set; }

        [Column("item_name")]
        [MaxLength(255)]
        public string ItemName { get; set; }

        [Column("category")]
        [MaxLength(100)]
        public string Category { get; set; }

        [Column("sub_category")]
        [MaxLength(100)]
        public string SubCategory { get; set; }

        [Column("warehouse_location")]
        [MaxLength(255)]
        public string WarehouseLocation { get; set; }

        [Column("make")]
        [MaxLength(255)]
        public string Make { get; set; }

        [Column("model_number")]
        [MaxLength(100)]
        public string ModelNumber { get; set; }

        [Column("specification")]
        public string Specification { get; set; }

        [Column("uom")]
        [MaxLength(50)]
        public string Uom { get; set; }

        [Column("vendor")]
        [MaxLength(255)]
        public string Vendor { get; set; }

        /// <summary>
        /// These are whole numbers, while InventoryUsage.QuantityUsed is a decimal. Taking a usage
        /// of 2.5 from a stock of 10 gives 7.5, which an int column can't hold, so code that moves
        /// usage into stock has to decide how to round.
        /// </summary>
        [Column("min_stock")]
        public int? MinStock { get; set; }

        [Column("max_stock")]
        public int? MaxStock { get; set; }

        [Column("reorder_level")]
        public int? ReorderLevel { get; set; }

        [Column("reorder_quantity")]
        public int? ReorderQuantity { get; set; }

        [Column("stock_quantity")]
        public int? StockQuantity { get; set; }

        /// <summary>
        /// Nullable, so a missing price reads as null rather than zero. C# arithmetic on it yields
        /// null whenever either operand is null.
        /// </summary>
        [Column("cost_price")]
        public decimal? CostPrice { get; set; }

        [Column("selling_price")]
        public decimal? SellingPrice { get; set; }

        [Column("service_life")]
        [MaxLength(50)]
        public string ServiceLife { get; set; }

        [Column("warranty_period")]
        [MaxLength(50)]
        public string WarrantyPeriod { get; set; }

        [Column("criticality")]
        [MaxLength(50)]
        public string Criticality { get; set; }

        [Column("barcode")]
        [MaxLength(100)]
        public string Barcode { get; set; }

        [Column("qr_code")]
        [MaxLength(255)]
        public string QrCode { get; set; }

        [Column("item_status")]
        [MaxLength(50)]
        public string ItemStatus { get; set; }

        [Column("expiry_date")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Stored as text of up to 50 characters, separate from item_status, so an item's active
        /// flag and its status can be set independently.
        /// </summary>
        [Column("is_active")]
        [MaxLength(50)]
        public string IsActive { get; set; }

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

        [Column("plant")]
        [MaxLength(100)]
        public string Plant { get; set; }

        [Column("department")]
        [MaxLength(100)]
        public string Department { get; set; }

        [Column("last_po")]
        [MaxLength(100)]
        public string LastPo { get; set; }

        [Column("remarks")]
        [MaxLength(500)]
        public string Remarks { get; set; }

        /// <summary>
        /// Nullable, and nothing in this class sets it, so a row saved without a value stores null.
        /// </summary>
        [Column("created_at")]
        public DateTime? CreatedAt { get; set; }

        [Column("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
