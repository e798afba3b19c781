/*
 * Data access for master checklists, their check items, the equipment links they apply to,
 * executions and per-item execution details, all through one scoped AOL_MASTER_CHECKLISTContext.
 * Each of these five entities gets the same members: Excel and CSV export by browser navigation, a
 * composable list query, a no-tracking lookup by key, and create, update and delete that save at
 * once. Create and delete undo their change-tracker edit when saving fails, and most deletes load
 * child collections first. GeneratePMChecklistCertificatePdf reads one execution with its master,
 * equipment and details, and lays out an A4 PDF with PdfSharpCore. It adds pages as the check
 * point table or the closing block runs past the page.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using PdfSharpCore.Drawing;

namespace BriviTro
{
    public class AOL_MASTER_CHECKLISTService
    {
        private readonly AOL_MASTER_CHECKLISTContext context;
        private readonly NavigationManager navigationManager;

        private AOL_MASTER_CHECKLISTContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_MASTER_CHECKLISTService(AOL_MASTER_CHECKLISTContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches all tracked entries. No pending change is saved later, and tracking queries
        /// materialize new instances instead of returning the tracked ones.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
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
        /// Adds one Include per comma-separated path, trimmed, so "ChecklistMaster,
        /// ChecklistItemMaster" becomes two Includes. It then filters, orders and pages through
        /// ApplyQuery. The query is only composed here and runs when the caller enumerates it.
        /// </summary>
        private IQueryable<T> Expand<T>(IQueryable<T> items, Query query) where T : class
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return items;
        }

        // ChecklistMaster

        public async Task ExportChecklistMastersToExcel(Query query = null, string fileName = null)
        {
            // With forceLoad true the browser makes a full request to the export URL rather than a
            // client-side route change, so a server endpoint can answer with the file. The file
            // name is URL-encoded ("PM list" becomes "PM%20list") and defaults to Export. With a
            // query, ToUrl appends the query's settings as query-string parameters.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChecklistMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChecklistMaster>> GetChecklistMasters(Query query = null)
        {
            // Returns the IQueryable unexecuted so callers can still count, page or project. It is
            // bound to this scoped context and must be enumerated while that scope is alive.
            return await Task.FromResult(Expand(Context.ChecklistMasters.AsQueryable(), query));
        }

        public async Task<ChecklistMaster> GetChecklistMasterByChecklistId(int checklistid)
        {
            // The result is not tracked; changing it alters nothing until it is passed to
            // UpdateChecklistMaster. It is null for an unknown id.
            var itemToReturn = Context.ChecklistMasters.AsNoTracking().Where(i => i.ChecklistId == checklistid).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ChecklistMaster> CreateChecklistMaster(ChecklistMaster checklistmaster)
        {
            try
            {
                Context.ChecklistMasters.Add(checklistmaster);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed entity stops the next SaveChanges on this shared context
                // from retrying the same insert.
                Context.Entry(checklistmaster).State = EntityState.Detached;
                throw;
            }

            return checklistmaster;
        }

        public async Task<ChecklistMaster> UpdateChecklistMaster(int checklistid, ChecklistMaster checklistmaster)
        {
            var itemToUpdate = Context.ChecklistMasters.Where(i => i.ChecklistId == checklistmaster.ChecklistId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies every property matched by name, key included, from the passed
            // object onto the tracked row. Marking the entry Modified then writes all columns.
            // Navigation collections are not copied, and the passed object is what gets returned.
            entityToUpdate.CurrentValues.SetValues(checklistmaster);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return checklistmaster;
        }

        public async Task<ChecklistMaster> DeleteChecklistMaster(int id)
        {
            // The executions, item masters and equipment links are loaded so EF tracks them. It
            // then applies the model's delete behaviour for those relations to the loaded rows in
            // the same SaveChanges.
            var itemToDelete = Context.ChecklistMasters
                              .Where(i => i.ChecklistId == id)
                              .Include(i => i.ChecklistExecutions)
                              .Include(i => i.ChecklistItemMasters)
                              .Include(i => i.ChecklistMasterEquipments)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ChecklistMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resetting to Unchanged keeps the master tracked while stopping later saves from
                // retrying its delete.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // ChecklistItemMaster

        public async Task ExportChecklistItemMastersToExcel(Query query = null, string fileName = null)
        {
            // This has the same navigation export as the checklist masters, aimed at the item
            // master export path.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistitemmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistitemmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChecklistItemMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistitemmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistitemmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChecklistItemMaster>> GetChecklistItemMasters(Query query = null)
        {
            return await Task.FromResult(Expand(Context.ChecklistItemMasters.AsQueryable(), query));
        }

        public async Task<ChecklistItemMaster> GetChecklistItemMasterByItemId(int itemid)
        {
            var itemToReturn = Context.ChecklistItemMasters.AsNoTracking().Where(i => i.ItemId == itemid).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ChecklistItemMaster> CreateChecklistItemMaster(ChecklistItemMaster checklistitemmaster)
        {
            try
            {
                Context.ChecklistItemMasters.Add(checklistitemmaster);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(checklistitemmaster).State = EntityState.Detached;
                throw;
            }

            return checklistitemmaster;
        }

        public async Task<ChecklistItemMaster> UpdateChecklistItemMaster(int itemid, ChecklistItemMaster checklistitemmaster)
        {
            // This is the same copy-by-name update as for checklist masters; all columns of the
            // tracked item row are written.
            var itemToUpdate = Context.ChecklistItemMasters.Where(i => i.ItemId == checklistitemmaster.ItemId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(checklistitemmaster);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return checklistitemmaster;
        }

        public async Task<ChecklistItemMaster> DeleteChecklistItemMaster(int itemid)
        {
            // Details recorded against this item are loaded so the relation's delete behaviour
            // reaches them.
            var itemToDelete = Context.ChecklistItemMasters
                              .Where(i => i.ItemId == itemid)
                              .Include(i => i.ChecklistExecutionDetails)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ChecklistItemMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // ChecklistMasterEquipment

        public async Task ExportChecklistMasterEquipmentsToExcel(Query query = null, string fileName = null)
        {
            // This is the same navigation export, aimed at the equipment link path.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistmasterequipments/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistmasterequipments/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChecklistMasterEquipmentsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistmasterequipments/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistmasterequipments/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChecklistMasterEquipment>> GetChecklistMasterEquipments(Query query = null)
        {
            return await Task.FromResult(Expand(Context.ChecklistMasterEquipments.AsQueryable(), query));
        }

        public async Task<ChecklistMasterEquipment> GetChecklistMasterEquipmentByChecklistEquipmentId(int checklistequipmentid)
        {
            var itemToReturn = Context.ChecklistMasterEquipments.AsNoTracking().Where(i => i.ChecklistEquipmentId == checklistequipmentid).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ChecklistMasterEquipment> CreateChecklistMasterEquipment(ChecklistMasterEquipment checklistmasterequipment)
        {
            try
            {
                Context.ChecklistMasterEquipments.Add(checklistmasterequipment);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(checklistmasterequipment).State = EntityState.Detached;
                throw;
            }

            return checklistmasterequipment;
        }

        public async Task<ChecklistMasterEquipment> UpdateChecklistMasterEquipment(int checklistequipmentid, ChecklistMasterEquipment checklistmasterequipment)
        {
            // This is the same copy-by-name update; the tracked equipment link row has all its
            // columns written.
            var itemToUpdate = Context.ChecklistMasterEquipments.Where(i => i.ChecklistEquipmentId == checklistmasterequipment.ChecklistEquipmentId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(checklistmasterequipment);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return checklistmasterequipment;
        }

        public async Task<ChecklistMasterEquipment> DeleteChecklistMasterEquipment(int checklistequipmentid)
        {
            // Executions recorded for this equipment link are loaded so the relation's delete
            // behaviour reaches them.
            var itemToDelete = Context.ChecklistMasterEquipments
                              .Where(i => i.ChecklistEquipmentId == checklistequipmentid)
                              .Include(i => i.ChecklistExecutions)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ChecklistMasterEquipments.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // ChecklistExecution

        public async Task ExportChecklistExecutionsToExcel(Query query = null, string fileName = null)
        {
            // This is the same navigation export, aimed at the executions path.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistexecutions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistexecutions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChecklistExecutionsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistexecutions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistexecutions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChecklistExecution>> GetChecklistExecutions(Query query = null)
        {
            return await Task.FromResult(Expand(Context.ChecklistExecutions.AsQueryable(), query));
        }

        public async Task<ChecklistExecution> GetChecklistExecutionByExecutionId(int executionid)
        {
            var itemToReturn = Context.ChecklistExecutions.AsNoTracking().Where(i => i.ExecutionId == executionid).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        // saves the execution with its ChecklistExecutionDetails
        public async Task<ChecklistExecution> CreateChecklistExecution(ChecklistExecution checklistexecution)
        {
            try
            {
                // Add puts every reachable entity into the Added state, so attached details are
                // inserted in the same SaveChanges. EF orders the execution's insert before
                // theirs.
                Context.ChecklistExecutions.Add(checklistexecution);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(checklistexecution).State = EntityState.Detached;
                throw;
            }

            return checklistexecution;
        }

        public async Task<ChecklistExecution> UpdateChecklistExecution(int executionid, ChecklistExecution checklistexecution)
        {
            // This is the same copy-by-name update. Details are not touched, because SetValues
            // copies scalar values only.
            var itemToUpdate = Context.ChecklistExecutions.Where(i => i.ExecutionId == checklistexecution.ExecutionId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(checklistexecution);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return checklistexecution;
        }

        public async Task<ChecklistExecution> DeleteChecklistExecution(int executionid)
        {
            // Details are loaded with the execution so the delete behaviour of that relation
            // reaches them.
            var itemToDelete = Context.ChecklistExecutions
                              .Where(i => i.ExecutionId == executionid)
                              .Include(i => i.ChecklistExecutionDetails)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ChecklistExecutions.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // The PM certificate of one execution: checklist, equipment, check points and signatures (null when the execution does not exist).
        public async Task<byte[]> GeneratePMChecklistCertificatePdf(int executionId, string userName)
        {
            // Loads the execution, its master, its equipment link, and each detail with its item
            // master, all without tracking. Drawing then needs no further database reads.
            var execution = await Context.ChecklistExecutions.AsNoTracking()
                .Include(i => i.ChecklistMaster)
                .Include(i => i.ChecklistMasterEquipment)
                .Include(i => i.ChecklistExecutionDetails).ThenInclude(d => d.ChecklistItemMaster)
                .FirstOrDefaultAsync(i => i.ExecutionId == executionId);

            // Callers must handle null; no PDF is produced for an unknown id.
            if (execution == null) return null;

            var master = execution.ChecklistMaster;
            var equipment = execution.ChecklistMasterEquipment;

            // The document is built in memory. Page one carries the logo, title, info table and
            // table header, and more A4 pages are added only when rows or the closing block would
            // not fit.
            var document = new PdfSharpCore.Pdf.PdfDocument();
            document.Info.Title = "PM Certificate";
            var page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A4;
            var gfx = XGraphics.FromPdfPage(page);

            // Arial is looked up through the PdfSharpCore global font resolver that Program
            // installs at startup.
            var titleFont = new XFont("Arial", 16, XFontStyle.Bold);
            var headerFont = new XFont("Arial", 9, XFontStyle.Bold);
            var dataFont = new XFont("Arial", 9, XFontStyle.Regular);
            var pen = new XPen(XColors.Gray, 0.5);
            // Units are points. A4 is about 595 by 842, so width is about 515 and each table row
            // is 22 high. margin is also the top y of every follow-on page.
            double margin = 40, width = page.Width - 2 * margin, rowHeight = 22;

            // The logo path is resolved from the process's current directory, not the content
            // root. It is drawn 150 by 40 against the right margin, starting near x 405.
            var image = XImage.FromFile(Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png"));
            gfx.DrawImage(image, page.Width - 150 - margin, 25, 150, 40);

            gfx.DrawString("PREVENTIVE MAINTENANCE CERTIFICATE", titleFont, XBrushes.Black, new XRect(0, 80, page.Width, 25), XStringFormats.Center);
            // The name line is drawn even when empty; the info table starts at y 135 either way.
            gfx.DrawString(master?.ChecklistName ?? "", headerFont, XBrushes.Black, new XRect(0, 105, page.Width, 20), XStringFormats.Center);

            // A missing date prints as NA; any other date prints as day, month and four-digit year
            // separated by dashes.
            string Date(DateTime? value) => value?.ToString("dd-MM-yyyy") ?? "NA";
            // Each tuple is one table row of two label/value pairs. Frequency prefers the
            // equipment link's value over the checklist's. Null values print as empty cells,
            // because the drawing loop swaps null for an empty string.
            var info = new (string, string, string, string)[]
            {
                ("Execution No", execution.ExecutionNumber ?? "NA", "Checklist Number", master?.ChecklistNumber),
                ("SOP Number", master?.Sopnumber, "Frequency", equipment?.Frequency ?? master?.Frequency),
                ("Equipment ID", equipment?.EquipmentCode, "Equipment Name", equipment?.EquipmentName),
                ("Department", equipment?.Department, "Location", equipment?.Location),
                ("PM Date", Date(execution.PerformedDate), "Next PM Date", Date(equipment?.NextPmdate)),
                ("Performed By", execution.PerformedBy, "Approved By", execution.ApprovedBy),
                ("Approved Date", Date(execution.ApprovedDate), "Approval Status", execution.ApprovalStatus),
            };

            double y = 135;
            foreach (var (label1, value1, label2, value2) in info)
            {
                var cells = new[] { label1, value1, label2, value2 };
                for (int i = 0; i < 4; i++)
                {
                    // There are four equal columns of width/4, about 129 points each. Even indexes
                    // hold bold labels, odd ones regular values. Seven rows move y from 135 to
                    // 289.
                    var x = margin + i * width / 4;
                    gfx.DrawRectangle(pen, x, y, width / 4, rowHeight);
                    gfx.DrawString(cells[i] ?? "", i % 2 == 0 ? headerFont : dataFont, XBrushes.Black, new XRect(x + 5, y, width / 4 - 10, rowHeight), XStringFormats.CenterLeft);
                }
                y += rowHeight;
            }

            y += 20;
            // The shares 7, 43, 18, 12 and 20 percent add up to the full width. They must stay in
            // step with headers and with the five values each detail row passes to Row.
            var colWidths = new[] { width * 0.07, width * 0.43, width * 0.18, width * 0.12, width * 0.20 };
            var headers = new[] { "Sl", "Check Point", "Observation", "Completed", "Remarks" };

            // Captures y and gfx, so it draws at the current height on the current page and then
            // moves y down one row. Reassigning gfx after a page break sends later rows to the new
            // page.
            void Row(string[] values, XFont font)
            {
                double x = margin;
                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    gfx.DrawString(values[i] ?? "", font, XBrushes.Black, new XRect(x + 4, y, colWidths[i] - 8, rowHeight), XStringFormats.CenterLeft);
                    x += colWidths[i];
                }
                y += rowHeight;
            }

            Row(headers, headerFont);
            int sl = 1;
            // Details are sorted in memory by their item's SequenceNo, with DetailId breaking
            // ties. A detail without an item master has a null key and sorts first. sl numbers
            // rows 1, 2, 3 in that order, whatever the SequenceNo values are.
            foreach (var detail in (execution.ChecklistExecutionDetails ?? new List<ChecklistExecutionDetail>()).OrderBy(d => d.ChecklistItemMaster?.SequenceNo).ThenBy(d => d.DetailId))
            {
                // A page break happens before a row once y passes page.Height - 140, about 702.
                // The new page starts at y 40 and repeats the header row before the detail.
                if (y > page.Height - 140)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A4;
                    gfx = XGraphics.FromPdfPage(page);
                    y = margin;
                    Row(headers, headerFont);
                }
                Row(new[] { (sl++).ToString(), detail.ChecklistItemMaster?.CheckPoints, detail.Observation, detail.Completed, detail.Remarks }, dataFont);
            }

            // The closing block needs about 120 points above the footer at page.Height - 40. For
            // example, a table ending at y 700 gives 820 > 802, so the block moves to a new page.
            if (y + 120 > page.Height - 40)
            {
                page = document.AddPage();
                page.Size = PdfSharpCore.PageSize.A4;
                gfx = XGraphics.FromPdfPage(page);
                y = margin;
            }
            // The certificate sentence sits 20 below the table, with the notes 20 under it (NA
            // when ExtraText1 is blank). The signatures are 80 below the sentence, Prepared By on
            // the left half and Approved By right-aligned in the right half.
            y += 20;
            gfx.DrawString("This is to certify that the preventive maintenance of the above equipment has been carried out as per the checklist.", dataFont, XBrushes.Black, new XRect(margin, y, width, 20), XStringFormats.CenterLeft);
            gfx.DrawString("Notes: " + (string.IsNullOrWhiteSpace(execution.ExtraText1) ? "NA" : execution.ExtraText1), dataFont, XBrushes.Black, new XRect(margin, y + 20, width, 20), XStringFormats.CenterLeft);
            y += 80;
            gfx.DrawString($"Prepared By: {execution.PerformedBy}", headerFont, XBrushes.Black, new XRect(margin, y, width / 2, 20), XStringFormats.CenterLeft);
            gfx.DrawString($"Approved By: {execution.ApprovedBy}", headerFont, XBrushes.Black, new XRect(margin + width / 2, y, width / 2, 20), XStringFormats.CenterRight);
            // Only the last page gets this footer, since gfx points there by now. DateTime.Now is
            // the server's local time.
            gfx.DrawString($"Generated by {userName} on {DateTime.Now:dd-MM-yyyy HH:mm}", dataFont, XBrushes.Gray, new XRect(margin, page.Height - 40, width, 20), XStringFormats.Center);

            using var stream = new MemoryStream();
            // Passing false leaves the MemoryStream open for ToArray.
            document.Save(stream, false);
            return stream.ToArray();
        }

        // ChecklistExecutionDetail

        public async Task ExportChecklistExecutionDetailsToExcel(Query query = null, string fileName = null)
        {
            // This is the same navigation export, aimed at the execution details path.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistexecutiondetails/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistexecutiondetails/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChecklistExecutionDetailsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_master_checklist/checklistexecutiondetails/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_master_checklist/checklistexecutiondetails/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChecklistExecutionDetail>> GetChecklistExecutionDetails(Query query = null)
        {
            return await Task.FromResult(Expand(Context.ChecklistExecutionDetails.AsQueryable(), query));
        }

        public async Task<ChecklistExecutionDetail> GetChecklistExecutionDetailByDetailId(int detailid)
        {
            var itemToReturn = Context.ChecklistExecutionDetails.AsNoTracking().Where(i => i.DetailId == detailid).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ChecklistExecutionDetail> CreateChecklistExecutionDetail(ChecklistExecutionDetail checklistexecutiondetail)
        {
            try
            {
                // A detail added alone is saved at once, outside any execution create.
                Context.ChecklistExecutionDetails.Add(checklistexecutiondetail);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(checklistexecutiondetail).State = EntityState.Detached;
                throw;
            }

            return checklistexecutiondetail;
        }

        public async Task<ChecklistExecutionDetail> UpdateChecklistExecutionDetail(int detailid, ChecklistExecutionDetail checklistexecutiondetail)
        {
            // This is the same copy-by-name update, writing every column of the tracked detail
            // row.
            var itemToUpdate = Context.ChecklistExecutionDetails.Where(i => i.DetailId == checklistexecutiondetail.DetailId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(checklistexecutiondetail);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return checklistexecutiondetail;
        }

        public async Task<ChecklistExecutionDetail> DeleteChecklistExecutionDetail(int detailid)
        {
            // No related collections are loaded here; only the detail row itself is removed.
            var itemToDelete = Context.ChecklistExecutionDetails.Where(i => i.DetailId == detailid).FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ChecklistExecutionDetails.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
