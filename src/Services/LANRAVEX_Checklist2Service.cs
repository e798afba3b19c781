/*
 * Provides create, read, update, delete and export operations for seven checklist entity sets, all
 * held in one EF Core context. List reads return IQueryable results that callers can shape with a
 * Query's Expand, Filter, OrderBy, Skip and Top settings through ApplyQuery. Single-record reads
 * are untracked, while writes go through the context's change tracker and are saved at once.
 * Export takes three forms: browser navigation to Excel or CSV export URLs, PDF tables drawn with
 * PdfSharpCore for six of the sets, and ClosedXML workbooks built by reflection for three of them.
 * Every method shares the one injected context, so entities fetched by one call stay tracked for
 * later calls until Reset detaches them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;
using ClosedXML.Excel;
using System.Reflection;


namespace BriviTro
{
    /// <summary>
    /// Each entity set gets the same group of members: Excel and CSV URL exports, a list query, a
    /// lookup by LogId, create, cancel, update and delete, with PDF and workbook builders
    /// alongside. Every lookup and existence check in the class matches on the entity's LogId
    /// property.
    /// </summary>
    public class LANRAVEX_Checklist2Service
    {
        /// <summary>
        /// This single context is shared by every method, so tracked entities and pending changes
        /// carry over from one call to the next. That is why Create and Delete repair entry states
        /// when a save fails, and why Reset exists to clear the tracker.
        /// </summary>
        private readonly AOL_Checklist2Context context;
        /// <summary>
        /// Used only by the Excel and CSV URL exports, which hand the download to the browser
        /// instead of returning data to the caller.
        /// </summary>
        private readonly NavigationManager navigationManager;

        /// <summary>
        /// All data methods reach the context through this property; it returns the injected field
        /// and adds no logic of its own.
        /// </summary>
        private AOL_Checklist2Context Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// The service neither creates nor disposes the context, so the context's lifetime is
        /// managed by whoever supplies it.
        /// </summary>
        public LANRAVEX_Checklist2Service(AOL_Checklist2Context context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry, so later queries reload rows from the database. Any
        /// unsaved additions, edits or deletions are dropped rather than written by the next
        /// SaveChanges.
        /// </summary>
        public void Reset()
        {
            // ToList takes a snapshot of the entries first, because setting an entry to Detached
            // removes it from the tracker while Entries() would still be enumerating it.
            Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = Microsoft.EntityFrameworkCore.EntityState.Detached);
        }

        /// <summary>
        /// Composes the Query's clauses onto items in a fixed order: Filter, then OrderBy, then
        /// Skip, then Top. The order matters for paging; for example, Skip 20 with Top 10 on an
        /// ordered result yields items 21 to 30. The parameter is passed by ref because each LINQ
        /// operator returns a new IQueryable, and the caller's variable is rebound to the composed
        /// query. Nothing runs against the database here, and a null query leaves items as it was.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                // Filter is a System.Linq.Dynamic.Core expression string parsed at run time, so an
                // unknown property name fails when Where is called rather than at compile time.
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    // When parameters are supplied, placeholders such as @0 and @1 in the filter
                    // string are bound to FilterParameters by position; otherwise the string must
                    // contain its own literals.
                    if (query.FilterParameters != null)
                    {
                        items = items.Where(query.Filter, query.FilterParameters);
                    }
                    else
                    {
                        items = items.Where(query.Filter);
                    }
                }

                // OrderBy is also a dynamic string, such as a property name optionally followed by
                // desc. It is applied before Skip and Top so that paging works on a stable
                // ordering.
                if (!string.IsNullOrEmpty(query.OrderBy))
                {
                    items = items.OrderBy(query.OrderBy);
                }

                // Skip and Top are applied only when they have a value. Zero is accepted, so a Top
                // of 0 gives an empty result rather than an unlimited one.
                if (query.Skip.HasValue)
                {
                    items = items.Skip(query.Skip.Value);
                }

                if (query.Top.HasValue)
                {
                    items = items.Take(query.Top.Value);
                }
            }
        }
        /// <summary>
        /// Starts an Excel download by navigating the browser to an export URL; no record data
        /// passes through this method. The file name is URL-encoded, so Air Report becomes
        /// Air%20Report inside fileName='...', and a null or empty name falls back to Export. When
        /// a query is given, its ToUrl builds the final URL from that path, so the query settings
        /// travel with the request. forceLoad true makes a full page request instead of client-side
        /// routing. The method is declared async but has no await, so it completes synchronously.
        /// </summary>
        public async Task ExportAirCompressorChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/aircompressorchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/aircompressorchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Identical to the Excel variant above except that the path segment is csv instead of
        /// excel.
        /// </summary>
        public async Task ExportAirCompressorChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/aircompressorchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/aircompressorchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Returns a query, not results: nothing reaches the database until the caller enumerates
        /// it. Entities it yields are tracked by the shared context, so edits made to them are
        /// written by later SaveChanges calls from Update or elsewhere. Task.FromResult wraps the
        /// already built query, so the method completes synchronously.
        /// </summary>
        public async Task<IQueryable<AirCompressorChecklist>> GetAirCompressorChecklists(Query query = null)
        {
            var items = Context.AirCompressorChecklists.AsQueryable();

            if (query != null)
            {
                // Expand is a comma-separated list of navigation paths. Each piece is trimmed and
                // passed to the string overload of Include, so "A, B.C" becomes Include("A") and
                // then Include("B.C").
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                // Filtering and paging are applied on top of the Include chain, and only when a
                // query object is present.
                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Loads one record by LogId without tracking, so the returned object is a detached
        /// snapshot. Changing it has no effect until it is passed to UpdateAirCompressorChecklist,
        /// and CancelAirCompressorChecklistChanges does nothing to it. Returns null when no row
        /// matches.
        /// </summary>
        public async Task<AirCompressorChecklist> GetAirCompressorChecklistByLogId(int logid)
        {
            var items = Context.AirCompressorChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            // FirstOrDefault executes the query synchronously; the Task only wraps the result that
            // has already been fetched.
            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Draws the records as a bordered table on A3 landscape pages and returns the saved PDF as
        /// bytes. The first page carries the logo, the title and a header row. Data rows follow top
        /// to bottom, and a new page is started once the drawing position passes 80 points above
        /// the bottom edge. An empty sequence still produces a one-page document that contains only
        /// the header.
        /// </summary>
        public byte[] ExportAirCompressorChecklistsToPDF(IEnumerable<AirCompressorChecklist> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            // Every page in this document, including those added inside the row loop, gets the
            // same A3 landscape setup, so column widths computed from the first page stay valid on
            // later pages.
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            // gfx draws onto one page only, so it has to be replaced each time a page is added.
            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            // Title text is 12 point bold, header cells are 8 point bold and data cells 8 point
            // regular; the pen draws 0.1-point gray cell borders.
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            // Layout is in PDF points. margin is both the table's left edge and half the width
            // taken off the usable width. startY is the top of the header row on the first page
            // and of the first row on every later page. rowHeight is shared by the header row and
            // the data rows.
            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // With a margin on both sides, usable width is page.Width minus 40; for example, a
            // page 1190 points wide leaves 1150.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            // Column widths are fractions of usable width; here they add up to 0.98, so the table
            // stops just short of the right margin. With 1150 points usable, the Date column is 92
            // points and the CompressorId column 138. Each index has to match the same index in
            // headers and in the per-row values array, because all three are walked with one
            // counter.
            var colWidths = new double[]
            {
            pageWidth * 0.08,  // Date
            pageWidth * 0.12,  // CompressorId
            pageWidth * 0.12,  // WorkingCondition
            pageWidth * 0.12,  // PressureRange
            pageWidth * 0.12,  // AirDryerCurrentTemp
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.08   // AprovalStatus
            };

            // Header text in column order, with ten entries to match the ten widths. The last
            // header reads Remark, and the cells under it are filled from AprovalStatus.
            string[] headers = { "Date", "Compressure Id", "Working Condition", "Pressure Range", "Air Dryer Current Temp", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            // x is reset to this value at the start of every row, so each row begins at the left
            // margin.
            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            // The logo file is read from wwwroot/images under the process's current working
            // directory, so starting the process from another directory changes where the file is
            // looked for.
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            // The logo's left edge is at page.Width − 120 − 30, which puts its right edge 30
            // points inside the page's right edge, with its top 30 points from the top. It is
            // drawn on the first page only.
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - AIR COMPRESSURE REPORT", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // Header row: each cell is a bordered rectangle with its text centred in the full
            // cell, and x advances by that column's width so neighbouring cells share borders.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            // Moving down one row height places the first data row directly under the headers, at
            // startY + 30.
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // One string per column, in the same order as headers. The Date cell and the Done
                // Date & Time cell are both taken from DoneDatetime. Unset timestamps become null,
                // and set ones print as dd-MM-yyyy HH:mm.
                string[] values =
                {
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.CompressorId,
                item.WorkingCondition,
                item.PressureRange.ToString(),
                item.AirDryerCurrentTemp.ToString(),
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.AprovalStatus
            };

                // Data text sits in a box inset 5 points from each side and starting 7 points
                // below the row top, and is centred in that box rather than in the full cell. Null
                // values print as empty strings. DrawString does not wrap, so text wider than its
                // box extends past the cell borders.
                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                // y advances before the bottom check, so a row can start at most 80 points above
                // the bottom edge and end 50 points above it.
                y += rowHeight;

                // For example, if page.Height were 842, rows would start at 130, 160 and so on;
                // the row drawn at 760 moves y to 790, which exceeds 762 and starts a new page.
                if (y > page.Height - 80)
                {
                    // Continuation pages get no logo, title or header row; rows resume at startY,
                    // and x is reset at the top of the next iteration.
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    // gfx must be rebound to the new page, or later rows would keep drawing onto
                    // the page before it.
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                // The false argument leaves the MemoryStream open after saving, so ToArray can
                // still read the complete PDF from it.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Same table layout, page size and page-break rule as the air compressor PDF, with nine
        /// columns. The widths add up to 0.86 of usable width, leaving about a seventh of it blank
        /// at the right end of each row.
        /// </summary>
        public byte[] ExportDgDailyChecklistsToPDF(IEnumerable<DgDailyChecklist> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // With the same 20-point margins, a page 1190 points wide gives 1150 usable points, so
            // the Date column here is 92 points wide and each 0.12 column is 138.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            var colWidths = new double[]
            {
            pageWidth * 0.08,  // Date
            pageWidth * 0.12,  // DgId
            pageWidth * 0.12,  // WorkingCondition
            pageWidth * 0.12,  // Capacity
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.08   // AprovalStatus
            };

            // Nine headers to match nine widths and nine values; the Remark column shows
            // ApprovalStatus.
            string[] headers = { "Date", "DG Id", "Working Condition", "Capacity", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            // Same logo placement as the other PDF builders: right edge 30 points inside the page,
            // first page only.
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - DG REPORT", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // The header loop depends on headers and colWidths having equal length; adding a
            // header without a width would throw when it is indexed.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // The first and sixth cells come from DoneDatetime in dd-MM-yyyy HH:mm form, and
                // Capacity is turned into text with ToString.
                string[] values =
                {

                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.DgId,
                item.WorkingCondition,
                item.Capacity.ToString(),
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ApprovalStatus
            };

                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                // The same break rule applies: once y passes page.Height − 80, a new A3 landscape
                // page is added and rows resume at startY without headers.
                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                // Saving with the stream left open lets ToArray return the whole document once
                // every page has been drawn.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Nine-column version of the same PDF table, with widths adding up to 0.92 of usable
        /// width. Titles, fonts, insets and page breaks match the other builders.
        /// </summary>
        public byte[] ExportFireAlarmSystemChecklistsToPDF(IEnumerable<FireAlarmSystemChecklist> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // Usable width again excludes 20 points on each side; here the Date column gets 0.10
            // of it, for example 115 points out of 1150.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            var colWidths = new double[]
            {
            pageWidth * 0.10,  // Date
            pageWidth * 0.14,  // Location
            pageWidth * 0.12,  // WorkingStatus
            pageWidth * 0.14,  // DeviceLoopFault
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.08   // AprovalStatus
            };

            // Header order matches the values array below: DeviceLoopFault is shown under No of
            // Faults, and ApprovalStatus under Remark.
            string[] headers = { "Date", "Location / ID", "Working Status", "No of Faults", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - Fire Alarm System Report", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // Header cells are drawn once, on the first page only.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // Every value except the two formatted timestamps is already a string and is used
                // as it is, with null printed as blank.
                string[] values =
                {                

                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.Location,
                item.WorkingStatus,
                item.DeviceLoopFault,
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ApprovalStatus
            };

                // Each data cell is drawn as a border plus text in the inset box, 5 points in from
                // each side and 7 points down from the row top.
                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Ten-column version of the PDF table, with widths adding up to 0.94 of usable width.
        /// </summary>
        public byte[] ExportLn2TankDailyChecklistsToPDF(IEnumerable<Ln2TankDailyChecklist> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // For a page 1190 points wide, usable width is 1150, so each 0.10 column is 115 points
            // and each 0.08 column 92.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            var colWidths = new double[]
            {
            pageWidth * 0.10,  // Date
            pageWidth * 0.12,  // Location
            pageWidth * 0.10,  // WorkingStatus
            pageWidth * 0.10,  // TankPressure
            pageWidth * 0.10,  // TankLevel
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.08   // AprovalStatus
            };

            // Tank Level is filled from StorageLevel and Tank Pressure from TankPressure, both
            // converted with ToString.
            string[] headers = { "Date", "Location", "Working Status", "Tank Pressure", "Tank Level", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - LN2 Tank Report", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // x accumulates column widths across the header row; after ten columns it stands at
            // margin plus 0.94 of usable width.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // Values follow header order; the Date and Done Date & Time cells share the
                // DoneDatetime formatting.
                string[] values =
                {
                
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.Location,
                item.WorkingStatus,
                item.TankPressure.ToString(),
                item.StorageLevel.ToString(),
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ApprovalStatus
            };

                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                // A row is always drawn before the bottom check, so the first page holds the same
                // number of rows as each later page, since both start at startY.
                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Ten-column version of the PDF table, with widths adding up to 0.96 of usable width;
        /// EquipmentName and IdNumber fill the Name and ID columns.
        /// </summary>
        public byte[] ExportFireHydrantPumpCriticalLogsToPDF(IEnumerable<FireHydrantPumpCriticalLog> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // As in the other builders, the widths are computed once from the first page and
            // reused on every added page.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            var colWidths = new double[]
            {
            pageWidth * 0.10,  // Date
            pageWidth * 0.12,  // EquipmentName
            pageWidth * 0.10,  // IdNumber
            pageWidth * 0.12,  // WorkingCondition
            pageWidth * 0.10,  // Pressure
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.08   // AprovalStatus
            };

            // Header order must match colWidths and the values array; Working Condition and
            // Pressure come fourth and fifth.
            string[] headers = { "Date", "Name", "ID", "Working Condition", "Pressure", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - Fire Hydrant Pump Report", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // Pressure is the only value converted with ToString; the other fields are strings
                // or formatted timestamps.
                string[] values =
                {
                
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.EquipmentName,
                item.IdNumber,
                item.WorkingCondition,
                item.Pressure.ToString(),
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ApprovalStatus
            };

                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                // The page-break check uses the y reached after the row just drawn, against 80
                // points above the bottom edge.
                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            // The finished document is returned as a byte array, and the MemoryStream is disposed
            // when the using block ends.
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The widest version of the PDF table at twelve columns, with widths adding up to 0.97 of
        /// usable width; each column is narrower, so longer text overflows sooner.
        /// </summary>
        public byte[] ExportFireHydrantSystemChecklistsToPDF(IEnumerable<FireHydrantSystemChecklist> data)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // With 1150 usable points, the 0.07 columns are about 80 points wide and the
            // FireHydrantId column 138.
            double pageWidth = page.Width - 2 * margin; // Get usable width

            var colWidths = new double[]
            {
            pageWidth * 0.08,  // Date
            pageWidth * 0.12,  // FireHydrantId
            pageWidth * 0.07,  // ControlPanelMode
            pageWidth * 0.08,  // BatteryCondition
            pageWidth * 0.07,  // EngineOilLevel
            pageWidth * 0.07,  // DieselLevel
            pageWidth * 0.07,  // CoolantLevel
            pageWidth * 0.09,  // DoneBy
            pageWidth * 0.08,  // DoneDatetime
            pageWidth * 0.09,  // ReviewedBy
            pageWidth * 0.08,  // ReviewedDatetime
            pageWidth * 0.07   // AprovalStatus
            };

            // Twelve headers to match twelve widths: Running Mode is filled from ControlPanelMode,
            // and the battery, oil, diesel and coolant columns from their matching string fields.
            string[] headers = { "Date", "ID", "Running Mode", "Battery Condition", "Engine Oil Level", "Diesel Level", "Coolent Level", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" };

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString("LANRAVEX - Fire Hydrant System Report", titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // Header cells use the full cell rectangle for centring, unlike data cells, which use
            // the inset box.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var item in data)
            {
                x = startX;
                // Twelve values in header order; only the DoneDatetime and ReviewedDatetime
                // entries need formatting.
                string[] values =
                {                

                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.FireHydrantId,
                item.ControlPanelMode,
                item.BatteryCondition,
                item.EngineOilLevel,
                item.DieselLevel,
                item.CoolantLevel,
                item.DoneBy,
                item.DoneDatetime.HasValue ? item.DoneDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ReviewedBy,
                item.ReviewedDatetime.HasValue ? item.ReviewedDatetime.Value.ToString("dd-MM-yyyy HH:mm") : null,
                item.ApprovalStatus
            };

                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                // When this break fires, later rows go onto a new page with no header row.
                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Inserts a new record after checking that no row with the same LogId exists; a match
        /// throws with the message Item already available, and nothing is added. The insert is
        /// saved immediately, and the same instance is returned, so any values the save writes back
        /// onto it are visible to the caller. It is declared async but runs synchronously.
        /// </summary>
        public async Task<AirCompressorChecklist> CreateAirCompressorChecklist(AirCompressorChecklist aircompressorchecklist)
        {
            // The check queries the database by LogId, so a row inserted by another context is
            // also found.
            var existingItem = Context.AirCompressorChecklists
                              .Where(i => i.LogId == aircompressorchecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }
            try
            {
                this.Context.AirCompressorChecklists.Add(aircompressorchecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed entity removes it from the tracker; otherwise it would stay
                // Added and be inserted again by the next SaveChanges from any method sharing this
                // context. The original exception is then rethrown.
                this.Context.Entry(aircompressorchecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }
           
            return aircompressorchecklist;
        }


        /// <summary>
        /// Reverts unsaved edits on a tracked entity. When its entry is Modified, current values
        /// are overwritten with the values loaded from the database and the state returns to
        /// Unchanged. Entries in any other state are left as they are, including untracked objects
        /// such as those from GetAirCompressorChecklistByLogId, whose entry reports Detached.
        /// </summary>
        public async Task<AirCompressorChecklist> CancelAirCompressorChecklistChanges(AirCompressorChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                // SetValues copies every original scalar value back onto the same instance the
                // caller holds, so a form bound to that object shows the restored values.
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Copies the given object's values onto the row whose LogId matches the object's LogId,
        /// then saves. If that row is already tracked, for example after
        /// GetAirCompressorChecklists, the query returns the tracked instance, so the copy also
        /// changes what other holders of that instance see. The object passed in is what gets
        /// returned.
        /// </summary>
        public async Task<AirCompressorChecklist> UpdateAirCompressorChecklist(int logid, AirCompressorChecklist aircompressorchecklist)
        {
            var itemToUpdate = Context.AirCompressorChecklists
                              .Where(i => i.LogId == aircompressorchecklist.LogId)
                              .FirstOrDefault();

            // A missing row throws Item no longer available, and nothing is saved.
            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(aircompressorchecklist);
            // Setting the state to Modified marks every property as changed, so the update writes
            // all columns, not only those whose values differ.
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return aircompressorchecklist;
        }

        /// <summary>
        /// Removes the row with the given LogId and saves at once; a missing row throws Item no
        /// longer available. The removed entity is returned, and after a successful save it is no
        /// longer tracked.
        /// </summary>
        public async Task<AirCompressorChecklist> DeleteAirCompressorChecklist(int logid)
        {
            var itemToRemove = Context.AirCompressorChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.AirCompressorChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // On a failed save the entry goes back to Unchanged, which drops the pending
                // deletion so the next SaveChanges will not retry it; the entity stays tracked and
                // the exception is rethrown.
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
        /// <summary>
        /// Navigates to the DG Excel export using the same URL scheme as the air compressor
        /// exports: encoded file name, Export as the default, query settings added by ToUrl, and a
        /// full page load.
        /// </summary>
        public async Task ExportDgDailyChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/dgdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/dgdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV counterpart of the DG Excel navigation; only the format segment of the path differs.
        /// </summary>
        public async Task ExportDgDailyChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/dgdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/dgdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Deferred and tracked query over DG records; callers can keep composing it, and
        /// enumeration happens on their side.
        /// </summary>
        public async Task<IQueryable<DgDailyChecklist>> GetDgDailyChecklists(Query query = null)
        {
            var items = Context.DgDailyChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        // Each trimmed Expand path becomes an eager-load Include, so related data
                        // arrives in the same query.
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Returns an untracked DG record for the LogId, or null when there is none; edits to it go
        /// back only through UpdateDgDailyChecklist.
        /// </summary>
        public async Task<DgDailyChecklist> GetDgDailyChecklistByLogId(int logid)
        {
            var items = Context.DgDailyChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Rejects a LogId that already exists, then adds the record and saves it immediately.
        /// </summary>
        public async Task<DgDailyChecklist> CreateDgDailyChecklist(DgDailyChecklist dgdailychecklist)
        {
            var existingItem = Context.DgDailyChecklists
                              .Where(i => i.LogId == dgdailychecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
                throw new Exception("Item already available");
            }
            try
            {
                this.Context.DgDailyChecklists.Add(dgdailychecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                // Detaching after a failed save stops the rejected record from being inserted
                // again by a later save on the shared context.
                this.Context.Entry(dgdailychecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }

            return dgdailychecklist;
        }

        /// <summary>
        /// Restores the database-loaded values only when the entry is Modified; Added, Deleted,
        /// Unchanged and untracked objects are returned unchanged.
        /// </summary>
        public async Task<DgDailyChecklist> CancelDgDailyChecklistChanges(DgDailyChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Finds the DG row by the object's LogId and overwrites every column with the object's
        /// values.
        /// </summary>
        public async Task<DgDailyChecklist> UpdateDgDailyChecklist(int logid, DgDailyChecklist dgdailychecklist)
        {
            var itemToUpdate = Context.DgDailyChecklists
                              .Where(i => i.LogId == dgdailychecklist.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues matches properties by name, so the object passed in may be a tracked or an
            // untracked instance of the same type.
            entityToUpdate.CurrentValues.SetValues(dgdailychecklist);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return dgdailychecklist;
        }

        /// <summary>
        /// Looks up the DG row by LogId, removes it and saves, throwing if no row has that LogId.
        /// </summary>
        public async Task<DgDailyChecklist> DeleteDgDailyChecklist(int logid)
        {
            var itemToRemove = Context.DgDailyChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.DgDailyChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Returning the entry to Unchanged keeps a failed deletion from being retried by
                // later saves.
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
        /// <summary>
        /// Excel download for fire alarm records through browser navigation; the server side behind
        /// the URL produces the file.
        /// </summary>
        public async Task ExportFireAlarmSystemChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firealarmsystemchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firealarmsystemchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV variant of the fire alarm navigation export.
        /// </summary>
        public async Task ExportFireAlarmSystemChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firealarmsystemchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firealarmsystemchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Tracked, deferred fire alarm query with optional Include paths and Query clauses applied
        /// in ApplyQuery's order.
        /// </summary>
        public async Task<IQueryable<FireAlarmSystemChecklist>> GetFireAlarmSystemChecklists(Query query = null)
        {
            var items = Context.FireAlarmSystemChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Single fire alarm record by LogId as a detached snapshot, or null.
        /// </summary>
        public async Task<FireAlarmSystemChecklist> GetFireAlarmSystemChecklistByLogId(int logid)
        {
            var items = Context.FireAlarmSystemChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Duplicate LogId check, immediate save, and detach then rethrow if the save fails.
        /// </summary>
        public async Task<FireAlarmSystemChecklist> CreateFireAlarmSystemChecklist(FireAlarmSystemChecklist firealarmsystemchecklist)
        {
            var existingItem = Context.FireAlarmSystemChecklists
                              .Where(i => i.LogId == firealarmsystemchecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }
            try
            {
                this.Context.FireAlarmSystemChecklists.Add(firealarmsystemchecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                this.Context.Entry(firealarmsystemchecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }
           
            return firealarmsystemchecklist;
        }

        /// <summary>
        /// Only Modified entries are rolled back; this works on instances obtained from the tracked
        /// list query, not on those from the untracked lookup.
        /// </summary>
        public async Task<FireAlarmSystemChecklist> CancelFireAlarmSystemChecklistChanges(FireAlarmSystemChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Updates the fire alarm row matched by the object's LogId, writing every column.
        /// </summary>
        public async Task<FireAlarmSystemChecklist> UpdateFireAlarmSystemChecklist(int logid, FireAlarmSystemChecklist firealarmsystemchecklist)
        {
            var itemToUpdate = Context.FireAlarmSystemChecklists
                              .Where(i => i.LogId == firealarmsystemchecklist.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(firealarmsystemchecklist);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return firealarmsystemchecklist;
        }

        /// <summary>
        /// Deletes the fire alarm row with the given LogId, or throws when none exists.
        /// </summary>
        public async Task<FireAlarmSystemChecklist> DeleteFireAlarmSystemChecklist(int logid)
        {
            var itemToRemove = Context.FireAlarmSystemChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.FireAlarmSystemChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // A failed delete leaves the entity tracked as Unchanged rather than Deleted.
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
        /// <summary>
        /// Excel navigation export for fire hydrant pump logs; a null or empty fileName becomes
        /// Export.
        /// </summary>
        public async Task ExportFireHydrantPumpCriticalLogsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firehydrantpumpcriticallogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firehydrantpumpcriticallogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV navigation export for fire hydrant pump logs.
        /// </summary>
        public async Task ExportFireHydrantPumpCriticalLogsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firehydrantpumpcriticallogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firehydrantpumpcriticallogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Returns the pump log query before execution; Expand, Filter, OrderBy, Skip and Top are
        /// layered on only when a query is given.
        /// </summary>
        public async Task<IQueryable<FireHydrantPumpCriticalLog>> GetFireHydrantPumpCriticalLogs(Query query = null)
        {
            var items = Context.FireHydrantPumpCriticalLogs.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Untracked pump log lookup by LogId; returns null when nothing matches.
        /// </summary>
        public async Task<FireHydrantPumpCriticalLog> GetFireHydrantPumpCriticalLogByLogId(int logid)
        {
            var items = Context.FireHydrantPumpCriticalLogs
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Creates a pump log after confirming its LogId is not already present, then saves it at
        /// once.
        /// </summary>
        public async Task<FireHydrantPumpCriticalLog> CreateFireHydrantPumpCriticalLog(FireHydrantPumpCriticalLog firehydrantpumpcriticallog)
        {
            var existingItem = Context.FireHydrantPumpCriticalLogs
                              .Where(i => i.LogId == firehydrantpumpcriticallog.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }
            try
            {
                this.Context.FireHydrantPumpCriticalLogs.Add(firehydrantpumpcriticallog);
                this.Context.SaveChanges();
            }
            catch
            {
                // Detaching on failure keeps the rejected log out of the tracker.
                this.Context.Entry(firehydrantpumpcriticallog).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }
           
            return firehydrantpumpcriticallog;
        }

        /// <summary>
        /// Reverts unsaved edits to a tracked pump log by copying its original values back, only
        /// when its state is Modified.
        /// </summary>
        public async Task<FireHydrantPumpCriticalLog> CancelFireHydrantPumpCriticalLogChanges(FireHydrantPumpCriticalLog item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Overwrites the stored pump log that has the object's LogId, marking all columns changed
        /// before saving.
        /// </summary>
        public async Task<FireHydrantPumpCriticalLog> UpdateFireHydrantPumpCriticalLog(int logid, FireHydrantPumpCriticalLog firehydrantpumpcriticallog)
        {
            var itemToUpdate = Context.FireHydrantPumpCriticalLogs
                              .Where(i => i.LogId == firehydrantpumpcriticallog.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(firehydrantpumpcriticallog);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return firehydrantpumpcriticallog;
        }

        /// <summary>
        /// Removes the pump log with the given LogId and returns the removed instance.
        /// </summary>
        public async Task<FireHydrantPumpCriticalLog> DeleteFireHydrantPumpCriticalLog(int logid)
        {
            var itemToRemove = Context.FireHydrantPumpCriticalLogs
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.FireHydrantPumpCriticalLogs.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
        /// <summary>
        /// Excel navigation export for fire hydrant system records, passing the query settings
        /// along when a query is given.
        /// </summary>
        public async Task ExportFireHydrantSystemChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firehydrantsystemchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firehydrantsystemchecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV navigation export for fire hydrant system records.
        /// </summary>
        public async Task ExportFireHydrantSystemChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/firehydrantsystemchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/firehydrantsystemchecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Deferred, tracked query over fire hydrant system records.
        /// </summary>
        public async Task<IQueryable<FireHydrantSystemChecklist>> GetFireHydrantSystemChecklists(Query query = null)
        {
            var items = Context.FireHydrantSystemChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Detached fire hydrant system record by LogId, or null.
        /// </summary>
        public async Task<FireHydrantSystemChecklist> GetFireHydrantSystemChecklistByLogId(int logid)
        {
            var items = Context.FireHydrantSystemChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Inserts a fire hydrant system record when no row has its LogId, throwing Item already
        /// available otherwise.
        /// </summary>
        public async Task<FireHydrantSystemChecklist> CreateFireHydrantSystemChecklist(FireHydrantSystemChecklist firehydrantsystemchecklist)
        {
            var existingItem = Context.FireHydrantSystemChecklists
                              .Where(i => i.LogId == firehydrantsystemchecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }
            try
            {
                this.Context.FireHydrantSystemChecklists.Add(firehydrantsystemchecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                this.Context.Entry(firehydrantsystemchecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }
           
            return firehydrantsystemchecklist;
        }

        /// <summary>
        /// Undoes unsaved edits to a tracked fire hydrant system record when it is Modified.
        /// </summary>
        public async Task<FireHydrantSystemChecklist> CancelFireHydrantSystemChecklistChanges(FireHydrantSystemChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Copies all values onto the fire hydrant system row that has the object's LogId, and
        /// saves.
        /// </summary>
        public async Task<FireHydrantSystemChecklist> UpdateFireHydrantSystemChecklist(int logid, FireHydrantSystemChecklist firehydrantsystemchecklist)
        {
            var itemToUpdate = Context.FireHydrantSystemChecklists
                              .Where(i => i.LogId == firehydrantsystemchecklist.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(firehydrantsystemchecklist);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return firehydrantsystemchecklist;
        }

        /// <summary>
        /// Deletes the fire hydrant system row with the given LogId; a save failure resets the
        /// entry to Unchanged before rethrowing.
        /// </summary>
        public async Task<FireHydrantSystemChecklist> DeleteFireHydrantSystemChecklist(int logid)
        {
            var itemToRemove = Context.FireHydrantSystemChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.FireHydrantSystemChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
        /// <summary>
        /// Excel navigation export for LN2 tank records.
        /// </summary>
        public async Task ExportLn2TankDailyChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/ln2tankdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/ln2tankdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV navigation export for LN2 tank records.
        /// </summary>
        public async Task ExportLn2TankDailyChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/ln2tankdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/ln2tankdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Deferred, tracked query over LN2 tank records, with optional eager loading and Query
        /// clauses.
        /// </summary>
        public async Task<IQueryable<Ln2TankDailyChecklist>> GetLn2TankDailyChecklists(Query query = null)
        {
            var items = Context.Ln2TankDailyChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Untracked LN2 tank record by LogId, or null.
        /// </summary>
        public async Task<Ln2TankDailyChecklist> GetLn2TankDailyChecklistByLogId(int logid)
        {
            var items = Context.Ln2TankDailyChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Inserts an LN2 tank record after the duplicate LogId check; the record is detached again
        /// if the save fails.
        /// </summary>
        public async Task<Ln2TankDailyChecklist> CreateLn2TankDailyChecklist(Ln2TankDailyChecklist ln2tankdailychecklist)
        {
            var existingItem = Context.Ln2TankDailyChecklists
                              .Where(i => i.LogId == ln2tankdailychecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }
            try
            {
                this.Context.Ln2TankDailyChecklists.Add(ln2tankdailychecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                this.Context.Entry(ln2tankdailychecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }
           
            return ln2tankdailychecklist;
        }

        /// <summary>
        /// Rolls back unsaved edits to a tracked LN2 tank record when its entry is Modified.
        /// </summary>
        public async Task<Ln2TankDailyChecklist> CancelLn2TankDailyChecklistChanges(Ln2TankDailyChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Writes the object's values over the LN2 tank row that has the same LogId, updating every
        /// column.
        /// </summary>
        public async Task<Ln2TankDailyChecklist> UpdateLn2TankDailyChecklist(int logid, Ln2TankDailyChecklist ln2tankdailychecklist)
        {
            var itemToUpdate = Context.Ln2TankDailyChecklists
                              .Where(i => i.LogId == ln2tankdailychecklist.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(ln2tankdailychecklist);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return ln2tankdailychecklist;
        }

        /// <summary>
        /// Removes the LN2 tank row with the given LogId and saves; if the save fails, the entry
        /// reverts to Unchanged.
        /// </summary>
        public async Task<Ln2TankDailyChecklist> DeleteLn2TankDailyChecklist(int logid)
        {
            var itemToRemove = Context.Ln2TankDailyChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.Ln2TankDailyChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }

        /// <summary>
        /// Builds an .xlsx workbook in memory with one sheet. Row 1 holds the names of the public
        /// properties of UpsDailyChecklist, and each record follows on its own row, one cell per
        /// property. Column order is whatever order reflection returns the properties in. It is
        /// declared async with no await, so the workbook is complete before the Task is returned.
        /// </summary>
        public async Task<byte[]> ExportUpsDailyChecklistsToExcel(IEnumerable<UpsDailyChecklist> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("UpsDailyReport");
                // Reflection picks up all public properties, so adding a property to the entity
                // adds a column here with no other change.
                var properties = typeof(UpsDailyChecklist).GetProperties();
                for (int j = 0; j < properties.Length; j++)
                {
                    // ClosedXML rows and columns are 1-based, so property j goes into column j +
                    // 1.
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                // Data starts on row 2 because row 1 holds the property names; index moves down
                // one row per record.
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        // Each value is stored as its ToString text, so numbers and dates become
                        // text cells rather than typed ones; the null-conditional skips ToString
                        // for null properties.
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    // SaveAs writes the whole workbook into the stream, and ToArray copies it out
                    // before the stream and the workbook are disposed.
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Same reflection-based workbook for DG records, on a sheet named DgDailyChecklists. It
        /// shares its name with the URL-based Excel export; an IEnumerable&lt;DgDailyChecklist&gt;
        /// argument selects this overload, while a call with no arguments binds to the Query
        /// overload.
        /// </summary>
        public async Task<byte[]> ExportDgDailyChecklistsToExcel(IEnumerable<DgDailyChecklist> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("DgDailyChecklists");
                // The columns follow DgDailyChecklist's public properties, so the headers are raw
                // property names rather than the labels used in the PDF.
                var properties = typeof(DgDailyChecklist).GetProperties();
                for (int j = 0; j < properties.Length; j++)
                {
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Reflection-based workbook for air compressor records on a sheet named
        /// AirCompressorChecklists; an argument that is an
        /// IEnumerable&lt;AirCompressorChecklist&gt; separates this overload from the navigation
        /// method of the same name.
        /// </summary>
        public async Task<byte[]> ExportAirCompressorChecklistsToExcel(IEnumerable<AirCompressorChecklist> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("AirCompressorChecklists");
                var properties = typeof(AirCompressorChecklist).GetProperties();
                for (int j = 0; j < properties.Length; j++)
                {
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        // As in the other workbook builders, cell values are ToString text, with
                        // one row per record starting at row 2.
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Navigation export for UPS records; it returns a plain Task and takes a Query, which
        /// distinguishes it from the byte-array workbook builder of the same name.
        /// </summary>
        public async Task ExportUpsDailyChecklistsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/upsdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/upsdailychecklists/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// CSV navigation export for UPS records.
        /// </summary>
        public async Task ExportUpsDailyChecklistsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_checklist2/upsdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_checklist2/upsdailychecklists/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Deferred, tracked query over UPS records, with optional Include paths and Query clauses.
        /// </summary>
        public async Task<IQueryable<UpsDailyChecklist>> GetUpsDailyChecklists(Query query = null)
        {
            var items = Context.UpsDailyChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Untracked UPS record by LogId, or null.
        /// </summary>
        public async Task<UpsDailyChecklist> GetUpsDailyChecklistByLogId(int logid)
        {
            var items = Context.UpsDailyChecklists
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Inserts a UPS record when its LogId is not already present and saves at once; on a
        /// failed save the record is detached and the exception rethrown.
        /// </summary>
        public async Task<UpsDailyChecklist> CreateUpsDailyChecklist(UpsDailyChecklist upsdailychecklist)
        {
            var existingItem = Context.UpsDailyChecklists
                              .Where(i => i.LogId == upsdailychecklist.LogId)
                              .FirstOrDefault();

            if (existingItem != null)
            {
                throw new Exception("Item already available");
            }
            try
            {
                this.Context.UpsDailyChecklists.Add(upsdailychecklist);
                this.Context.SaveChanges();
            }
            catch
            {
                this.Context.Entry(upsdailychecklist).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                throw;
            }

            return upsdailychecklist;
        }

        /// <summary>
        /// Restores database values on a tracked UPS record only when it is Modified.
        /// </summary>
        public async Task<UpsDailyChecklist> CancelUpsDailyChecklistChanges(UpsDailyChecklist item)
        {
            var entityToCancel = this.Context.Entry(item);
            if (entityToCancel.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Overwrites every column of the UPS row that has the object's LogId, and saves.
        /// </summary>
        public async Task<UpsDailyChecklist> UpdateUpsDailyChecklist(int logid, UpsDailyChecklist upsdailychecklist)
        {
            var itemToUpdate = Context.UpsDailyChecklists
                              .Where(i => i.LogId == upsdailychecklist.LogId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(upsdailychecklist);
            entityToUpdate.State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            Context.SaveChanges();

            return upsdailychecklist;
        }

        /// <summary>
        /// Removes the UPS row with the given LogId, rethrowing after resetting the entry to
        /// Unchanged if the save fails.
        /// </summary>
        public async Task<UpsDailyChecklist> DeleteUpsDailyChecklist(int logid)
        {
            var itemToRemove = Context.UpsDailyChecklists
                              .Where(i => i.LogId == logid)
                              .FirstOrDefault();

            if (itemToRemove == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.UpsDailyChecklists.Remove(itemToRemove);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToRemove).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                throw;
            }

            return itemToRemove;
        }
    }
}
