/*
 * Maps one row of dbo.PRPO_Tracking, a flat record following a purchase line through requisition,
 * purchase order, goods receipt and invoice, along with cost-centre, WBS, vendor and material
 * details. Every field apart from Id is nullable, so a row can exist at any stage with the later
 * columns empty. Where a column name differs from the property in capitals or underscores, a
 * [Column] attribute maps it: Prnumber maps to PRNumber and TotalValueWithTaxLc to
 * TotalValueWithTax_LC. Properties without the attribute map to a column of the same name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_PRPO
{
    // PRPO_Tracking Model
    [Table("PRPO_Tracking", Schema = "dbo")]
    public class PrpoTracking
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength(50)]  public string?  CostCenter            { get; set; }
        [MaxLength(255)] public string?  CostCenterDesc        { get; set; }
        /// <summary>
        /// Property casing differs from the column, so the explicit name is required for the
        /// mapping.
        /// </summary>
        [Column("WBSElement"), MaxLength(100)] 
        public string?  Wbselement           { get; set; }
        [MaxLength(255)] public string?  ProjectName           { get; set; }
        [Column("PRNumber"), MaxLength(50)]
        public string?  Prnumber               { get; set; }
        /// <summary>
        /// PR and PO item numbers are nullable integers, unlike the string document numbers beside
        /// them.
        /// </summary>
        [Column("PRItem")]  public int?     Pritem               { get; set; }
        [Column("POItemNo")]public int?     PoitemNo             { get; set; }
        [MaxLength(50)]  public string?  PurGroup              { get; set; }
        [Column("PONumber"), MaxLength(50)] public string?  Ponumber             { get; set; }
        [Column("PODate")]  
        public DateTime? Podate               { get; set; }
        [MaxLength(100)] public string?  MaterialNo            { get; set; }
        /// <summary>
        /// Without-tax, tax and with-tax totals are stored separately; nothing here checks that the
        /// first two add up to the third.
        /// </summary>
        public decimal?  TotalValueWithoutTax  { get; set; }
        public decimal?  TaxValue              { get; set; }
        public decimal?  TotalValueWithTax     { get; set; }
        [Column("POCurrency"), MaxLength(10)] public string?  Pocurrency           { get; set; }

        /// <summary>
        /// The _LC columns hold a second set of totals next to the PO-currency values; this class
        /// does not convert between them.
        /// </summary>
        [Column("TotalValueWithTax_LC")] public decimal?  TotalValueWithTaxLc  { get; set; }
        /// <summary>
        /// No MaxLength, so long text is unbounded.
        /// </summary>
        public string?   LongText              { get; set; }
        [MaxLength(500)] public string?  MaterialShortText     { get; set; }
        [Column("POQuantity")] public decimal?  Poquantity            { get; set; }
        [Column("UOM"), MaxLength(20)] public string?  Uom                  { get; set; }
       
        public decimal?  UnitRate              { get; set; }
        public decimal?  LandedCost            { get; set; }
        [Column("POBasicValue")] public decimal?  PobasicValue          { get; set; }
        [MaxLength(100)] public string?  TrackingNo            { get; set; }

        [Column("PRDate")]  public DateTime? Prdate { get; set; }
        [MaxLength(255)] public string?  VendorName            { get; set; }
        public DateTime? DeliveryDate                        { get; set; }
        [Column("GRDate")]
        public DateTime? Grdate                            { get; set; }
        /// <summary>
        /// Ordered, received and invoiced quantities are independent decimals; no relation between
        /// them is enforced here.
        /// </summary>
        [Column("GRQuantity")] public decimal?  Grquantity             { get; set; }
        [Column("GRItem")]
        public int?      Gritem                { get; set; }

        [Column("GRNNumber"), MaxLength(100)] public string?  Grnnumber { get; set; }
        public DateTime? InvoiceDate           { get; set; }
        [MaxLength(100)] public string?  InvoiceNo             { get; set; }
        public decimal?  InvoiceQty            { get; set; }
        public decimal?  InvoiceValue          { get; set; }
        [MaxLength(100)] public string?  Plant                 { get; set; }
        /// <summary>
        /// A short code of up to 10 characters.
        /// </summary>
        [MaxLength(10)]  public string?  DelIndicator          { get; set; }

        [Column("TotalValueWithoutTax_LC")] public decimal?  TotalValueWithoutTaxLc  { get; set; }
        public decimal?  PerUnit               { get; set; }
        [MaxLength(100)] public string?  VendorNo              { get; set; }
        [MaxLength(255)] public string?  BrandName             { get; set; }
         /// <summary>
         /// Mapped explicitly to the PRReleaseDate column.
         /// </summary>
         [Column("PRReleaseDate")]
        public DateTime? PrreleaseDate         { get; set; }
        [MaxLength(255)] public string?  Requisitioner         { get; set; }
        [MaxLength(50)]  public string?  OrderPriceUnit        { get; set; }
    }
}
