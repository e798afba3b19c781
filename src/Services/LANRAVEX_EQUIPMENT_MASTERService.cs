/*
 * Exposes data access and file export for equipment master records through one Entity Framework
 * context. Query helpers filter, sort, page and expand records with string expressions; create,
 * update, delete and cancel methods change the same tracked context. Export methods build Excel
 * workbooks with ClosedXML or a warranty PDF with PdfSharpCore entirely in memory and return the
 * file bytes. CSV export instead sends the browser to an export URL. All methods share the
 * injected context, so tracked entities and their states carry over from one call to the next
 * until Reset detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using BriviTro.Data;
using ClosedXML.Excel;
using System.IO;
using System.Reflection;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace BriviTro
{
    /// <summary>
    /// Wraps one injected context and navigation manager, so its lifetime and the tracked-entity
    /// state follow whatever scope the container gives it.
    /// </summary>
    public class LANRAVEX_EQUIPMENT_MASTERService
    {
        private readonly AOL_EQUIPMENT_MASTERContext context;
        private readonly NavigationManager navigationManager;

        private AOL_EQUIPMENT_MASTERContext Context
        {
            get
            {
                return this.context;
            }
        }

        public LANRAVEX_EQUIPMENT_MASTERService(AOL_EQUIPMENT_MASTERContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry so that later queries read fresh rows from the database and
        /// any pending, unsaved changes are discarded instead of being saved by a later
        /// SaveChanges.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// Applies the optional query steps to the sequence in a fixed order: filter, sort, skip,
        /// take. Skip runs before Take so paging works; for example, Skip 20 and Top 10 yield items
        /// 21 to 30 of the sorted, filtered set. A null query leaves the sequence unchanged.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    // The filter is a System.Linq.Dynamic.Core string expression, and
                    // FilterParameters fill its @0, @1 placeholders in order.
                    if (query.FilterParameters != null)
                        items = items.Where(query.Filter, query.FilterParameters);
                    else
                        items = items.Where(query.Filter);
                }
                if (!string.IsNullOrEmpty(query.OrderBy))
                    items = items.OrderBy(query.OrderBy);

                if (query.Skip.HasValue)
                    items = items.Skip(query.Skip.Value);

                if (query.Top.HasValue)
                    items = items.Take(query.Top.Value);
            }
        }

        /// <summary>
        /// Returns the first record whose number matches exactly, or null when none does; the
        /// result is tracked by the context.
        /// </summary>
        public async Task<EquipmentMaster> GetByEquipmentNumberAsync(string equipmentNumber)
        {
            return await context.EquipmentMasters
                .FirstOrDefaultAsync(x => x.EquipmentNumber == equipmentNumber);
        }

        /// <summary>
        /// Loads every record into memory, sorted by equipment number.
        /// </summary>
        public async Task<IEnumerable<EquipmentMaster>> GetEquipmentMastersAsync()
        {
            return await context.EquipmentMasters
                .OrderBy(x => x.EquipmentNumber)
                .ToListAsync();
        }


        public async Task<byte[]> ExportEquipmentMastersToExcel(IEnumerable<EquipmentMaster> data)
        {
            return await GenerateExcelFile(data);
        }

        /// <summary>
        /// Builds the sheet from reflection, so each public property of the model becomes one
        /// column, in the order reflection returns them. Row 1 holds the merged title, row 2 the
        /// property names, and data starts at row 3.
        /// </summary>
        private async Task<byte[]> GenerateExcelFile(IEnumerable<EquipmentMaster> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("Equipment Masters");

                var properties = typeof(EquipmentMaster).GetProperties();

                // Merge first row cells and add title
                worksheet.Range(1, 1, 1, properties.Length).Merge();
                worksheet.Cell(1, 1).Value = "LANRAVEX Equipment Master Report";
                worksheet.Cell(1, 1).Style.Font.Bold = true;
                worksheet.Cell(1, 1).Style.Font.FontSize = 14;
                worksheet.Cell(1, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                // Add headers in second row
                for (int i = 0; i < properties.Length; i++)
                {
                    var cell = worksheet.Cell(2, i + 1);
                    cell.Value = properties[i].Name;
                    cell.Style.Font.Bold = true;
                    cell.Style.Font.FontSize = 12;
                    cell.Style.Fill.BackgroundColor = XLColor.LightGray;
                    cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                }

                // Add data
                int row = 3;
                foreach (var item in data)
                {
                    for (int i = 0; i < properties.Length; i++)
                    {
                        // Every value is written as its ToString text, so numbers and dates land
                        // as text cells; a null property gives an empty cell.
                        var value = properties[i].GetValue(item);
                        worksheet.Cell(row, i + 1).Value = value?.ToString();
                    }
                    row++;
                }

                // Apply borders to the entire used range
                var usedRange = worksheet.Range(2, 1, row - 1, properties.Length);
                usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;

                // Auto fit columns
                worksheet.Columns().AdjustToContents();

                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }


        /// <summary>
        /// Writes a fixed eleven-column layout, A to K, that must stay in step with the merged
        /// title range, the header cells and the per-row cells; adding a column means changing all
        /// three.
        /// </summary>
        public async Task<byte[]> ExportUpcomingDueToExcel(List<UpcomingDueExport> data)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Upcoming Due");

            // Title Row (Merged)
            worksheet.Range("A1:K1").Merge();
            worksheet.Cell("A1").Value = "LANRAVEX Upcoming PM/Calibration Due";
            worksheet.Cell("A1").Style.Font.Bold = true;
            worksheet.Cell("A1").Style.Font.FontSize = 14;
            worksheet.Cell("A1").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            // Header Row (Starting at A2 now)
            worksheet.Cell(2, 1).Value = "Location";
            worksheet.Cell(2, 2).Value = "Lab";
            worksheet.Cell(2, 3).Value = "Asset No";
            worksheet.Cell(2, 4).Value = "Serial No";
            worksheet.Cell(2, 5).Value = "EquipmentName";
            worksheet.Cell(2, 6).Value = "EquipmentID";
            worksheet.Cell(2, 7).Value = "Make";
            worksheet.Cell(2, 8).Value = "Model";
            worksheet.Cell(2, 9).Value = "Priority";
            worksheet.Cell(2, 10).Value = "Frequency";
            worksheet.Cell(2, 11).Value = "Due Date";

            var headerRange = worksheet.Range("A2:K2");
            headerRange.Style.Font.Bold = true;
            headerRange.Style.Font.FontSize = 12;
            headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
            headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            // Data Rows (Starting at Row 3)
            int row = 3;
            foreach (var item in data)
            {
                worksheet.Cell(row, 1).Value = item.LocationArea;
                worksheet.Cell(row, 2).Value = item.LabName;
                worksheet.Cell(row, 3).Value = item.AssetNumber;
                worksheet.Cell(row, 4).Value = item.SerialNumber;
                worksheet.Cell(row, 5).Value = item.EquipmentName;
                worksheet.Cell(row, 6).Value = item.EquipmentID;
                worksheet.Cell(row, 7).Value = item.Make;
                worksheet.Cell(row, 8).Value = item.Model;
                worksheet.Cell(row, 9).Value = item.Priority;
                worksheet.Cell(row, 10).Value = item.Frequency;
                // The due date is written as a typed value and shown as day, short month name and
                // four-digit year.
                worksheet.Cell(row, 11).Value = item.DueDate;
                worksheet.Cell(row, 11).Style.DateFormat.Format = "dd-MMM-yyyy";
                row++;
            }

            // Borders and formatting
            var usedRange = worksheet.Range($"A2:K{row - 1}");
            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            worksheet.Columns().AdjustToContents();

            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Uses the same eleven-column layout as the upcoming-due export, with only the sheet name,
        /// title and last heading differing.
        /// </summary>
        public async Task<byte[]> ExportLastMonthCompletedToExcel(List<UpcomingDueExport> data)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Last Month Completed");

            // Title Row
            worksheet.Range("A1:K1").Merge();
            worksheet.Cell("A1").Value = "LANRAVEX Last Month PM/Calibration Completed";
            worksheet.Cell("A1").Style.Font.Bold = true;
            worksheet.Cell("A1").Style.Font.FontSize = 14;
            worksheet.Cell("A1").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            // Header Row
            worksheet.Cell(2, 1).Value = "Location";
            worksheet.Cell(2, 2).Value = "Lab";
            worksheet.Cell(2, 3).Value = "Asset No";
            worksheet.Cell(2, 4).Value = "Serial No";
            worksheet.Cell(2, 5).Value = "EquipmentName";
            worksheet.Cell(2, 6).Value = "EquipmentID";
            worksheet.Cell(2, 7).Value = "Make";
            worksheet.Cell(2, 8).Value = "Model";
            worksheet.Cell(2, 9).Value = "Priority";
            worksheet.Cell(2, 10).Value = "Frequency";
            worksheet.Cell(2, 11).Value = "Completed Date";

            var headerRange = worksheet.Range("A2:K2");
            headerRange.Style.Font.Bold = true;
            headerRange.Style.Font.FontSize = 12;
            headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
            headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            int row = 3;
            foreach (var item in data)
            {
                worksheet.Cell(row, 1).Value = item.LocationArea;
                worksheet.Cell(row, 2).Value = item.LabName;
                worksheet.Cell(row, 3).Value = item.AssetNumber;
                worksheet.Cell(row, 4).Value = item.SerialNumber;
                worksheet.Cell(row, 5).Value = item.EquipmentName;
                worksheet.Cell(row, 6).Value = item.EquipmentID;
                worksheet.Cell(row, 7).Value = item.Make;
                worksheet.Cell(row, 8).Value = item.Model;
                worksheet.Cell(row, 9).Value = item.Priority;
                worksheet.Cell(row, 10).Value = item.Frequency;
                // Column 11, headed as the completed date, is filled from the item's DueDate
                // property.
                worksheet.Cell(row, 11).Value = item.DueDate;
                worksheet.Cell(row, 11).Style.DateFormat.Format = "dd-MMM-yyyy";
                row++;
            }

            var usedRange = worksheet.Range($"A2:K{row - 1}");
            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            // Freezing two rows keeps the title and column headings in view while the data
            // scrolls.
            worksheet.SheetView.FreezeRows(2);
            worksheet.Columns().AdjustToContents();

            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Same layout as the last-month export under a different sheet name and title.
        /// </summary>
        public async Task<byte[]> ExportCustomCompletedToExcel(List<UpcomingDueExport> data)
        {
            using var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add("Custom Completed");

            ws.Range("A1:K1").Merge();
            ws.Cell("A1").Value = "LANRAVEX PM/Calibration Completed Report";
            ws.Cell("A1").Style.Font.Bold = true;
            ws.Cell("A1").Style.Font.FontSize = 14;
            ws.Cell("A1").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            ws.Cell(2, 1).Value = "Location";
            ws.Cell(2, 2).Value = "Lab";
            ws.Cell(2, 3).Value = "Asset No";
            ws.Cell(2, 4).Value = "Serial No";
            ws.Cell(2, 5).Value = "EquipmentName";
            ws.Cell(2, 6).Value = "EquipmentID";
            ws.Cell(2, 7).Value = "Make";
            ws.Cell(2, 8).Value = "Model";
            ws.Cell(2, 9).Value = "Priority";
            ws.Cell(2, 10).Value = "Frequency";
            ws.Cell(2, 11).Value = "Completed Date";

            var header = ws.Range("A2:K2");
            header.Style.Font.Bold = true;
            header.Style.Font.FontSize = 12;
            header.Style.Fill.BackgroundColor = XLColor.LightGray;
            header.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            int r = 3;
            foreach (var it in data)
            {
                ws.Cell(r, 1).Value = it.LocationArea;
                ws.Cell(r, 2).Value = it.LabName;
                ws.Cell(r, 3).Value = it.AssetNumber;
                ws.Cell(r, 4).Value = it.SerialNumber;
                ws.Cell(r, 5).Value = it.EquipmentName;
                ws.Cell(r, 6).Value = it.EquipmentID;
                ws.Cell(r, 7).Value = it.Make;
                ws.Cell(r, 8).Value = it.Model;
                ws.Cell(r, 9).Value = it.Priority;
                ws.Cell(r, 10).Value = it.Frequency;
                ws.Cell(r, 11).Value = it.DueDate;
                ws.Cell(r, 11).Style.DateFormat.Format = "dd-MMM-yyyy";
                r++;
            }

            // Borders are drawn only when at least one data row was written; r stays at 3 for an
            // empty list, so the header row gets no border in that case.
            if (r > 3)
            {
                var used = ws.Range($"A2:K{r - 1}");
                used.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                used.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            }

            ws.SheetView.FreezeRows(2);
            ws.Columns().AdjustToContents();

            using var ms = new MemoryStream();
            wb.SaveAs(ms);
            return ms.ToArray();
        }




        /// <summary>
        /// Produces no file here: it forces a full browser navigation, because the second argument
        /// is true, to an export URL that the server side must handle. The query's settings are
        /// carried in the URL by ToUrl. The file name is URL-encoded and falls back to Export when
        /// null or empty.
        /// </summary>
        public async Task ExportEquipmentMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_equipment_master/equipmentmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_equipment_master/equipmentmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Builds but does not run the query, so the caller enumerates it later and the context
        /// must still be alive then.
        /// </summary>
        public async Task<IQueryable<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster>> GetEquipmentMasters(Query query = null)
        {
            var items = Context.EquipmentMasters.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Expand is a comma-separated list of navigation property names; for example,
                    // "A, B" becomes Include("A") then Include("B"), since each name is trimmed.
                    var propertiesToExpand = query.Expand.Split(',');
                    foreach (var p in propertiesToExpand)
                    {
                        items = items.Include(p.Trim());
                    }
                }

                // Includes are added before filtering and paging so they are part of the query
                // that ApplyQuery then narrows.
                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Matches the name exactly and returns each equipment number once, in ascending order,
        /// without tracking the rows.
        /// </summary>
        public async Task<List<string>> GetEquipmentIdsByNameAsync(string equipmentName)
        {
            return await context.EquipmentMasters.AsNoTracking()
                .Where(x => x.EquipmentName == equipmentName)
                .Select(x => x.EquipmentNumber)
                .Distinct()
                .OrderBy(x => x)
                .ToListAsync();
        }

      

        /// <summary>
        /// Counts records whose warranty end falls before midnight at the start of the 31st day
        /// from today, so any time on day 30 still counts. There is no lower bound, so warranties
        /// already ended are counted as well.
        /// </summary>
        public async Task<int> GetWarrantyDueCountAsync()
        {
            var today = DateTime.Today;
            var next30Days = today.AddDays(30);

            return await context.EquipmentMasters.AsNoTracking()
                .Where(x => x.WarrantyEndDate.HasValue &&
                           x.WarrantyEndDate.Value < next30Days.AddDays(1))
                .CountAsync();
        }

        /// <summary>
        /// Renders the same warranty selection as the count into a landscape A4 PDF table and
        /// returns its bytes. Rows are drawn top to bottom and a new page with repeated headings
        /// starts whenever the next row position passes 50 points above the page bottom.
        /// </summary>
        public async Task<byte[]> GenerateWarrantyDuePdfAsync()
        {
            var today = DateTime.Today;
            var next30Days = today.AddDays(30);

            var items = await context.EquipmentMasters.AsNoTracking()
                .Where(x => x.WarrantyEndDate.HasValue && x.WarrantyEndDate.Value.Date <= next30Days)
                .OrderBy(x => x.WarrantyEndDate)
                .ToListAsync();

            using var stream = new System.IO.MemoryStream();
            
            var document = new PdfSharpCore.Pdf.PdfDocument();
            document.Info.Title = "Warranty Due Report";
            document.Info.Subject = "Equipment Warranty Due Report";

            var page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A4;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;
            var graphics = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);

            var titleFont = new PdfSharpCore.Drawing.XFont("Arial", 18, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 9, PdfSharpCore.Drawing.XFontStyle.Bold);
            var bodyFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            
            var whiteBrush = PdfSharpCore.Drawing.XBrushes.White;
            // The status brushes are chosen per row below; purple also fills the heading cells and
            // colors the title.
            var purpleBrush = new PdfSharpCore.Drawing.XSolidBrush(PdfSharpCore.Drawing.XColor.FromArgb(147, 51, 234));
            var redBrush = new PdfSharpCore.Drawing.XSolidBrush(PdfSharpCore.Drawing.XColor.FromArgb(220, 38, 38));
            var yellowBrush = new PdfSharpCore.Drawing.XSolidBrush(PdfSharpCore.Drawing.XColor.FromArgb(245, 158, 11));
            var blackBrush = PdfSharpCore.Drawing.XBrushes.Black;

            graphics.DrawString("LANRAVEX - Warranty Due Report", titleFont, 
                purpleBrush, new PdfSharpCore.Drawing.XRect(30, 25, page.Width - 60, 30), 
                PdfSharpCore.Drawing.XStringFormats.Center);

            graphics.DrawString($"Generated: {DateTime.Now:dd-MMM-yyyy HH:mm}", bodyFont,
                blackBrush, new PdfSharpCore.Drawing.XRect(30, 55, page.Width - 60, 20),
                PdfSharpCore.Drawing.XStringFormats.Center);

            graphics.DrawString($"Total Warranty Due: {items.Count}", headerFont, blackBrush,
                new PdfSharpCore.Drawing.XRect(30, 80, page.Width - 60, 20),
                PdfSharpCore.Drawing.XStringFormats.CenterLeft);

            // The table starts 110 points down, below the title, generation time and total lines.
            // Each row is 25 points tall, so the heading occupies 110 to 135 and the first data
            // row begins at 135.
            double startX = 30;
            double startY = 110;
            double rowHeight = 25;

            // Column widths line up by index with the headings and with each row's values; they
            // add up to 730 points, so from x = 30 the table ends at 760.
            var cols = new[] { 150.0, 280.0, 110.0, 100.0, 90.0 };
            var headers = new[] { "Equipment ID", "Equipment Name", "Warranty Type", "Warranty End Date", "Status" };
            
            double x = startX;
            for (int i = 0; i < headers.Length; i++)
            {
                graphics.DrawRectangle(purpleBrush, x, startY, cols[i], rowHeight);
                // Text is inset 5 points from each side of its cell, so its box is 10 points
                // narrower than the column.
                graphics.DrawString(headers[i], headerFont, whiteBrush,
                    new PdfSharpCore.Drawing.XRect(x + 5, startY, cols[i] - 10, rowHeight),
                    PdfSharpCore.Drawing.XStringFormats.CenterLeft);
                x += cols[i];
            }

            double y = startY + rowHeight;

            foreach (var item in items)
            {
                if (!item.WarrantyEndDate.HasValue) continue;

                var date = item.WarrantyEndDate.Value.Date;
                string status;
                PdfSharpCore.Drawing.XBrush statusBrush;

                // Status is worked out against today's date. For example, an end date five days
                // ahead gives "EXPIRES IN 5 DAYS" in the yellow brush, today gives "EXPIRES
                // TODAY", and any earlier date gives "OVERDUE" in red.
                if (date < today)
                {
                    status = "OVERDUE";
                    statusBrush = redBrush;
                }
                else if (date == today)
                {
                    status = "EXPIRES TODAY";
                    statusBrush = yellowBrush;
                }
                else
                {
                    var days = (date - today).Days;
                    status = $"EXPIRES IN {days} DAYS";
                    statusBrush = yellowBrush;
                }

                x = startX;
                var values = new[]
                {
                    item.EquipmentNumber ?? "",
                    item.EquipmentName ?? "",
                    item.WarrantyType ?? "",
                    date.ToString("dd-MMM-yyyy"),
                    status
                };

                for (int i = 0; i < values.Length; i++)
                {
                    graphics.DrawRectangle(PdfSharpCore.Drawing.XPens.LightGray, x, y, cols[i], rowHeight);
                    
                    // Only the fifth column, the status, gets its own color and the bold heading
                    // font; all other cells use black body text.
                    PdfSharpCore.Drawing.XBrush brush = (i == 4) ? statusBrush : blackBrush;
                    PdfSharpCore.Drawing.XFont font = (i == 4) ? headerFont : bodyFont;
                    
                    graphics.DrawString(values[i], font, brush,
                        new PdfSharpCore.Drawing.XRect(x + 5, y, cols[i] - 10, rowHeight),
                        PdfSharpCore.Drawing.XStringFormats.CenterLeft);
                    x += cols[i];
                }
                y += rowHeight;

                // The check runs after a row is drawn, so a page is added only when at least one
                // more row may follow, and the new page reuses the same size, orientation and
                // heading drawing.
                if (y > page.Height - 50)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A4;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    graphics = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    // Continuation pages have no title block, so their heading row starts 30
                    // points from the top instead of 110.
                    y = 30;

                    x = startX;
                    for (int i = 0; i < headers.Length; i++)
                    {
                        graphics.DrawRectangle(purpleBrush, x, y, cols[i], rowHeight);
                        graphics.DrawString(headers[i], headerFont, whiteBrush,
                            new PdfSharpCore.Drawing.XRect(x + 5, y, cols[i] - 10, rowHeight),
                            PdfSharpCore.Drawing.XStringFormats.CenterLeft);
                        x += cols[i];
                    }
                    y += rowHeight;
                }
            }

            // With no records, y is still just below the heading row, so the message sits 20
            // points under the headings on the first page.
            if (items.Count == 0)
            {
                graphics.DrawString("No warranty due equipment found.", headerFont, blackBrush,
                    new PdfSharpCore.Drawing.XRect(startX, y + 20, page.Width - 60, 30),
                    PdfSharpCore.Drawing.XStringFormats.Center);
            }

            document.Save(stream, false);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads without tracking, so the returned object is detached from the context and null
        /// when no row has that id.
        /// </summary>
        public async Task<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> GetEquipmentMasterById(int id)
        {
            var items = Context.EquipmentMasters
                              .AsNoTracking()
                              .Where(i => i.Id == id);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult( itemToReturn );
        }

        /// <summary>
        /// Refuses to insert when a row with the same Id already exists, then adds and saves at
        /// once.
        /// </summary>
        public async Task<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> CreateEquipmentMaster(BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster equipmentmaster)
        {
            var existingItem = Context.EquipmentMasters
                              .Where(i => i.Id == equipmentmaster.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
                 throw new Exception("Item already available");
            }

            try
            {
                Context.EquipmentMasters.Add(equipmentmaster);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching on failure stops the rejected entity from staying tracked as Added,
                // where a later SaveChanges on this context would try to insert it again.
                Context.Entry(equipmentmaster).State = EntityState.Detached;
                throw;
            }

            return equipmentmaster;
        }

        /// <summary>
        /// Reverts only entries in the Modified state by copying back their original values;
        /// entries in any other state are returned unchanged.
        /// </summary>
        public async Task<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> CancelEquipmentMasterChanges(BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster item)
        {
            var entityToCancel = Context.Entry(item);
            if (entityToCancel.State == EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Looks the row up by the Id carried in the passed entity, copies its scalar values onto
        /// the tracked row, and saves at once. The passed object is returned, not the tracked one.
        /// </summary>
        public async Task<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> UpdateEquipmentMaster(int id, BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster equipmentmaster)
        {
            var itemToUpdate = Context.EquipmentMasters
                              .Where(i => i.Id == equipmentmaster.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(equipmentmaster);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return equipmentmaster;
        }

        /// <summary>
        /// Removes the row with the given id and saves at once, throwing when no such row exists.
        /// </summary>
        public async Task<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> DeleteEquipmentMaster(int id)
        {
            var itemToDelete = Context.EquipmentMasters
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.EquipmentMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resetting to Unchanged on failure cancels the pending removal, so a later save
                // on this context does not retry the delete.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
