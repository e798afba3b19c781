/*
 * Loads the first worksheet of an uploaded Excel file and matches its header cells to a fixed set
 * of known columns. Each cell's text is normalised and the rows are collected in an in-memory
 * table. That table replaces the contents of a staging table through bulk copy. Staging rows
 * lacking a PO number or an integer PO item are then deleted, and a MERGE upserts the rest into
 * PRPO_Tracking keyed on PO number plus item. All steps share one open connection and depend on
 * running in this order, and inventory sync is called once the merge finishes.
 */
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Data.SqlClient;
using BriviTro.Services;
using System.Data;

namespace BriviTro.Services
{
/// <summary>
/// Holds only its connection string and the inventory sync service, which it calls after each
/// import that completes.
/// </summary>
public class PRPOUploadService
{
    /// <summary>
    /// Read from the AOL_PRPOConnection entry; the staging and target tables are both reached
    /// through it.
    /// </summary>
    private readonly string _connectionString;
    private readonly InventorySyncService _inventorySyncService;

    public PRPOUploadService(IConfiguration config, InventorySyncService inventorySyncService)
    {
        _connectionString = config.GetConnectionString("AOL_PRPOConnection");
        _inventorySyncService = inventorySyncService;
    }

    /// <summary>
    /// Progress receives 20, 40, 60, 80 and 100 in that order, with 100 reported before inventory
    /// sync starts. Any failure, such as an oversized file, an unreadable workbook or a SQL error,
    /// propagates as an exception and skips the remaining steps.
    /// </summary>
    public async Task ProcessExcel(IBrowserFile file, Action<int> progress)
    {
        var table = new DataTable();

        // Keys are header texts after trimming and lower-casing, and values are staging column
        // names. A header must match a key exactly, so "PO Number " matches but "PO No." does not.
        var columnMap = new Dictionary<string, string>
        {
            { "cost center", "CostCenter" },
            { "cost center desc", "CostCenterDesc" },
            { "wbs element", "WBSElement" },
            { "project name", "ProjectName" },
            { "pr number", "PRNumber" },
            { "pr item", "PRItem" },
            { "po item no", "POItemNo" },
            { "pur. group", "PurGroup" },
            { "po number", "PONumber" },
            { "po date", "PODate" },
            { "material no", "MaterialNo" },
            { "total value (without tax)", "TotalValueWithoutTax" },
            { "tax value", "TaxValue" },
            { "total value (with tax)", "TotalValueWithTax" },
            { "po currency", "POCurrency" },
            { "total value (with tax)in lc", "TotalValueWithTax_LC" },
            { "long text", "LongText" },
            { "material short text", "MaterialShortText" },
            { "po quantity", "POQuantity" },
            { "uom", "UOM" },
            { "unit rate", "UnitRate" },
            { "landed cost", "LandedCost" },
            { "po basic value", "POBasicValue" },
            { "tracking no", "TrackingNo" },
            { "pr date", "PRDate" },
            { "vendor name", "VendorName" },
            { "delivery date", "DeliveryDate" },
            { "gr date", "GRDate" },
            { "gr quantity", "GRQuantity" },
            { "gr item", "GRItem" },
            { "grn number", "GRNNumber" },
            { "invoice date", "InvoiceDate" },
            { "invoice no", "InvoiceNo" },
            { "invoice qty", "InvoiceQty" },
            { "invoice value", "InvoiceValue" },
            { "plant", "Plant" },
            { "deletion indicator", "DelIndicator" },
            { "total value (without tax)in lc", "TotalValueWithoutTax_LC" },
            { "per unit", "PerUnit" },
            { "vendor no", "VendorNo" },
            { "brand name", "BrandName" },
            { "pr release date", "PRReleaseDate" },
            { "requisitioner", "Requisitioner" },
            { "order price unit", "OrderPriceUnit" }
        };

        // Columns added by name alone are string-typed, so every value stays text until the SQL
        // MERGE casts it.
        foreach (var col in columnMap.Values)
            table.Columns.Add(col);

        progress(20);

        // Reading a file larger than 50 MB throws instead of truncating.
        using var stream = file.OpenReadStream(maxAllowedSize: 50 * 1024 * 1024);
        using var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        // Rewinds the buffer so the workbook reads from its start rather than from the end of the
        // copy.
        memory.Position = 0;

        using var workbook = new XLWorkbook(memory);
        var ws = workbook.Worksheet(1);
        var headerRow = ws.Row(1);

        // Maps header text to its 1-based worksheet column. If a header appears twice, the
        // rightmost cell wins because later cells overwrite the entry.
        var headerMap = new Dictionary<string, int>();

        foreach (var cell in headerRow.CellsUsed())
        {
            var title = cell.GetString().Trim().ToLower();

            if (columnMap.ContainsKey(title))
                headerMap[title] = cell.Address.ColumnNumber;
        }

        progress(40);

        // Rows from 2 through the last used row are read. A sheet with only a header row yields an
        // empty table, which still clears staging below.
        var lastRow = ws.LastRowUsed().RowNumber();

        for (int r = 2; r <= lastRow; r++)
        {
            var row = ws.Row(r);
            var newRow = table.NewRow();

            foreach (var map in columnMap)
            {
                // Columns whose header was not found are never assigned, so they stay DBNull in
                // the new row.
                if (headerMap.ContainsKey(map.Key))
                {
                    var colIndex = headerMap[map.Key];
                    var cell = row.Cell(colIndex);

                    string value = cell.GetValue<string>()?.Trim();

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // clean numeric values
                        var cleaned = value.Replace(",", "");
                        // Commas are dropped only when the result is a number, so "1,234.50"
                        // becomes "1234.50" while "Box, large" keeps its comma.
                        if (decimal.TryParse(cleaned, out _))
                            value = cleaned;

                        // try date
                        if (!decimal.TryParse(value, out _) && DateTime.TryParse(value, out var date))
                        {
                            // Only non-numeric text is tried as a date, so a value like "123" is
                            // never reinterpreted. Parsing follows the current culture, and any
                            // time part is dropped.
                            value = date.ToString("yyyy-MM-dd");
                        }

                        // try decimal
                        if (decimal.TryParse(value, out var dec))
                        {
                            // decimal.ToString keeps the parsed scale, so "1234.50" stays as it
                            // is, and the int step below then fails and leaves it unchanged.
                            value = dec.ToString();
                        }

                        // try int
                        if (int.TryParse(value, out var intVal))
                        {
                            // Whole numbers lose leading zeros here, so "00042" becomes "42"; this
                            // also applies to identifier columns such as material or vendor
                            // numbers.
                            value = intVal.ToString();
                        }
                    }

                    // Blank cells become DBNull, so SQL receives NULL rather than an empty string.
                    newRow[map.Value] =
                        string.IsNullOrWhiteSpace(value) ? DBNull.Value : value;
                }
            }

            table.Rows.Add(newRow);
        }


        progress(60);

        using var conn = new SqlConnection(_connectionString);
        await conn.OpenAsync();

        // Empties staging so that only rows from this upload reach the merge.
        using var clearCmd = new SqlCommand("TRUNCATE TABLE PRPO_Tracking_Staging", conn);
        await clearCmd.ExecuteNonQueryAsync();

        using (var bulk = new SqlBulkCopy(conn))
        {
            bulk.DestinationTableName = "PRPO_Tracking_Staging";

            // Mappings go by name, so each staging column must be named exactly like a columnMap
            // value; column order does not matter.
            foreach (DataColumn col in table.Columns)
                bulk.ColumnMappings.Add(col.ColumnName, col.ColumnName);

            await bulk.WriteToServerAsync(table);
        }

        progress(80);

        // PONumber and the integer POItemNo form the MERGE key, so rows without them are removed.
        // TRY_CAST returns NULL instead of raising an error.
        var cleanupSql = @"
DELETE FROM PRPO_Tracking_Staging
WHERE TRY_CAST(POItemNo AS INT) IS NULL
   OR PONumber IS NULL;
";

        using (var cleanupCmd = new SqlCommand(cleanupSql, conn))
        {
            await cleanupCmd.ExecuteNonQueryAsync();
        }

        // ROW_NUMBER keeps one staging row per PONumber and integer item, because MERGE fails when
        // several source rows match one target row. The ordering is by PONumber, which is constant
        // within each partition, so the query does not fix which duplicate survives. On update,
        // text that TRY_CAST cannot parse becomes NULL and replaces the stored value, while target
        // rows absent from the file are left untouched.
        var mergeSql = @"
MERGE PRPO_Tracking AS target
USING (
    SELECT *
    FROM (
        SELECT *,
               TRY_CAST(POItemNo AS INT) AS POItemNo_Int,
               TRY_CAST(PRItem AS INT) AS PRItem_Int,
               ROW_NUMBER() OVER (PARTITION BY PONumber, TRY_CAST(POItemNo AS INT) ORDER BY PONumber) AS rn
        FROM PRPO_Tracking_Staging
    ) x
    WHERE rn = 1
) AS source
ON target.PONumber = source.PONumber
AND target.POItemNo = source.POItemNo_Int

WHEN MATCHED THEN
UPDATE SET
    target.CostCenter = source.CostCenter,
    target.CostCenterDesc = source.CostCenterDesc,
    target.WBSElement = source.WBSElement,
    target.ProjectName = source.ProjectName,
    target.PRNumber = source.PRNumber,
    target.PRItem = source.PRItem_Int,
    target.PurGroup = source.PurGroup,
    target.PODate = TRY_CAST(source.PODate AS DATE),
    target.MaterialNo = source.MaterialNo,
    target.TotalValueWithoutTax = TRY_CAST(source.TotalValueWithoutTax AS DECIMAL(18,2)),
    target.TaxValue = TRY_CAST(source.TaxValue AS DECIMAL(18,2)),
    target.TotalValueWithTax = TRY_CAST(source.TotalValueWithTax AS DECIMAL(18,2)),
    target.POCurrency = source.POCurrency,
    target.TotalValueWithTax_LC = TRY_CAST(source.TotalValueWithTax_LC AS DECIMAL(18,2)),
    target.LongText = source.LongText,
    target.MaterialShortText = source.MaterialShortText,
    target.POQuantity = TRY_CAST(source.POQuantity AS DECIMAL(18,3)),
    target.UOM = source.UOM,
    target.UnitRate = TRY_CAST(source.UnitRate AS DECIMAL(18,2)),
    target.LandedCost = TRY_CAST(source.LandedCost AS DECIMAL(18,2)),
    target.POBasicValue = TRY_CAST(source.POBasicValue AS DECIMAL(18,2)),
    target.TrackingNo = source.TrackingNo,
    target.PRDate = TRY_CAST(source.PRDate AS DATE),
    target.VendorName = source.VendorName,
    target.DeliveryDate = TRY_CAST(source.DeliveryDate AS DATE),
    target.GRDate = TRY_CAST(source.GRDate AS DATE),
    target.GRQuantity = TRY_CAST(source.GRQuantity AS DECIMAL(18,3)),
    target.GRItem = TRY_CAST(source.GRItem AS INT),
    target.GRNNumber = source.GRNNumber,
    target.InvoiceDate = TRY_CAST(source.InvoiceDate AS DATE),
    target.InvoiceNo = source.InvoiceNo,
    target.InvoiceQty = TRY_CAST(source.InvoiceQty AS DECIMAL(18,3)),
    target.InvoiceValue = TRY_CAST(source.InvoiceValue AS DECIMAL(18,2)),
    target.Plant = source.Plant,
    target.DelIndicator = source.DelIndicator,
    target.TotalValueWithoutTax_LC = TRY_CAST(source.TotalValueWithoutTax_LC AS DECIMAL(18,2)),
    target.PerUnit = TRY_CAST(source.PerUnit AS DECIMAL(18,2)),
    target.VendorNo = source.VendorNo,
    target.BrandName = source.BrandName,
    target.PRReleaseDate = TRY_CAST(source.PRReleaseDate AS DATE),
    target.Requisitioner = source.Requisitioner,
    target.OrderPriceUnit = source.OrderPriceUnit

WHEN NOT MATCHED THEN
INSERT (
    CostCenter, CostCenterDesc, WBSElement, ProjectName,
    PRNumber, PRItem, POItemNo, PurGroup,
    PONumber, PODate, MaterialNo,
    TotalValueWithoutTax, TaxValue, TotalValueWithTax,
    POCurrency, TotalValueWithTax_LC,
    LongText, MaterialShortText,
    POQuantity, UOM,
    UnitRate, LandedCost, POBasicValue,
    TrackingNo, PRDate, VendorName,
    DeliveryDate, GRDate,
    GRQuantity, GRItem, GRNNumber,
    InvoiceDate, InvoiceNo, InvoiceQty, InvoiceValue,
    Plant, DelIndicator,
    TotalValueWithoutTax_LC, PerUnit,
    VendorNo, BrandName,
    PRReleaseDate, Requisitioner, OrderPriceUnit
)
VALUES (
    source.CostCenter,
    source.CostCenterDesc,
    source.WBSElement,
    source.ProjectName,
    source.PRNumber,
    source.PRItem_Int,
    source.POItemNo_Int,
    source.PurGroup,
    source.PONumber,
    TRY_CAST(source.PODate AS DATE),
    source.MaterialNo,
    TRY_CAST(source.TotalValueWithoutTax AS DECIMAL(18,2)),
    TRY_CAST(source.TaxValue AS DECIMAL(18,2)),
    TRY_CAST(source.TotalValueWithTax AS DECIMAL(18,2)),
    source.POCurrency,
    TRY_CAST(source.TotalValueWithTax_LC AS DECIMAL(18,2)),
    source.LongText,
    source.MaterialShortText,
    TRY_CAST(source.POQuantity AS DECIMAL(18,3)),
    source.UOM,
    TRY_CAST(source.UnitRate AS DECIMAL(18,2)),
    TRY_CAST(source.LandedCost AS DECIMAL(18,2)),
    TRY_CAST(source.POBasicValue AS DECIMAL(18,2)),
    source.TrackingNo,
    TRY_CAST(source.PRDate AS DATE),
    source.VendorName,
    TRY_CAST(source.DeliveryDate AS DATE),
    TRY_CAST(source.GRDate AS DATE),
    TRY_CAST(source.GRQuantity AS DECIMAL(18,3)),
    TRY_CAST(source.GRItem AS INT),
    source.GRNNumber,
    TRY_CAST(source.InvoiceDate AS DATE),
    source.InvoiceNo,
    TRY_CAST(source.InvoiceQty AS DECIMAL(18,3)),
    TRY_CAST(source.InvoiceValue AS DECIMAL(18,2)),
    source.Plant,
    source.DelIndicator,
    TRY_CAST(source.TotalValueWithoutTax_LC AS DECIMAL(18,2)),
    TRY_CAST(source.PerUnit AS DECIMAL(18,2)),
    source.VendorNo,
    source.BrandName,
    TRY_CAST(source.PRReleaseDate AS DATE),
    source.Requisitioner,
    source.OrderPriceUnit
);
";
        // The earlier statements each committed on their own, so a failure here leaves staging
        // filled while the target keeps its previous contents.
        using var cmd = new SqlCommand(mergeSql, conn);
        await cmd.ExecuteNonQueryAsync();

        progress(100);
        // Runs only after the merge has completed. An exception here reaches the caller after
        // progress has already shown 100.
        await _inventorySyncService.SyncAllInventoryAsync();
    }
}
}
