/*
 * Data access for audit actions over one injected AOL_AuditActionsContext shared by every call on
 * the service. It uses the same pattern of Expand includes, dynamic filtering and paging,
 * untracked single reads and immediate saves with tracker rollback on failure, and adds a
 * duplicate-Id check on create. Two grouped counts feed SafetyHome's summary types, and an Excel
 * export builds a workbook in memory from any sequence of audit actions, one column per
 * AuditAction property.
 */
using System.Linq.Dynamic.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOL_AuditActions;
using BriviTro.Components.Pages;
using ClosedXML.Excel;

namespace BriviTro
{
    public class AOL_AuditActionsService
    {
        private readonly AOL_AuditActionsContext context;
        private readonly NavigationManager navigationManager;

        private AOL_AuditActionsContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_AuditActionsService(AOL_AuditActionsContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry; ToList copies them first because changing their state
        /// would otherwise alter the sequence being enumerated.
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

        public async Task<IQueryable<AuditAction>> GetAuditActions(Query query = null)
        {
            var items = Context.AuditActions.AsQueryable();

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

            return await Task.FromResult(items);
        }

        public async Task<AuditAction> GetAuditActionById(int id)
        {
            var items = Context.AuditActions
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<AuditAction> CreateAuditAction(AuditAction auditaction)
        {
            // Rejects an entity whose Id is already stored before anything is added; e.g. Id 12
            // with row 12 present throws "Item already available". With Id still 0 the check only
            // fails if a row with Id 0 exists.
            var existingItem = Context.AuditActions
                              .Where(i => i.Id == auditaction.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
                throw new Exception("Item already available");
            }

            try
            {
                Context.AuditActions.Add(auditaction);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed entity keeps the next save on this shared context from
                // retrying the insert.
                Context.Entry(auditaction).State = EntityState.Detached;
                throw;
            }

            return auditaction;
        }

        public async Task<AuditAction> UpdateAuditAction(int id, AuditAction auditaction)
        {
            var itemToUpdate = Context.AuditActions
                              .Where(i => i.Id == auditaction.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Every column is written: SetValues copies all properties and the Modified state
            // marks them all.
            entityToUpdate.CurrentValues.SetValues(auditaction);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return auditaction;
        }

        public async Task<AuditAction> DeleteAuditAction(int id)
        {
            var itemToDelete = Context.AuditActions
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.AuditActions.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Setting Unchanged cancels the pending delete after a failed save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<List<SafetyHome.ZoneStatusCount>> GetZoneStatusCounts()
        {
            // Runs as one grouped query: for each Zone, counts actions whose ActionStatus is Open
            // and those whose status is Closed; any other status counts in neither, so the two
            // counts can add up to less than the zone's total.
            return await Context.AuditActions.AsNoTracking()
                .GroupBy(a => a.Zone)
                .Select(g => new SafetyHome.ZoneStatusCount
                {
                    Zone = g.Key,
                    OpenCount = g.Count(a => a.ActionStatus == "Open"),
                    ClosedCount = g.Count(a => a.ActionStatus == "Closed")
                })
                .ToListAsync();
        }

        public async Task<List<SafetyHome.ActionTypeCount>> GetActionTypeCounts()
        {
            // One row per distinct ActionType with its number of actions, including a group for a
            // null type when such actions exist.
            return await Context.AuditActions.AsNoTracking()
                .GroupBy(a => a.ActionType)
                .Select(g => new SafetyHome.ActionTypeCount { ActionType = g.Key, Count = g.Count() })
                .ToListAsync();
        }

        public async Task<byte[]> ExportAuditActionsToExcel(IEnumerable<AuditAction> data)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Audit Actions");

            // Column count and headers come from reflection over AuditAction's public properties,
            // in the order GetProperties returns them, so a new property adds a column.
            var properties = typeof(AuditAction).GetProperties();

            // Row 1 is a bold title merged across all property columns, e.g. A1 through F1 for six
            // properties.
            worksheet.Range(1, 1, 1, properties.Length).Merge();
            worksheet.Cell(1, 1).Value = "LANRAVEX Audit Actions Report";
            worksheet.Cell(1, 1).Style.Font.Bold = true;
            worksheet.Cell(1, 1).Style.Font.FontSize = 14;
            worksheet.Cell(1, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            for (int i = 0; i < properties.Length; i++)
            {
                var cell = worksheet.Cell(2, i + 1);
                cell.Value = properties[i].Name;
                cell.Style.Font.Bold = true;
                cell.Style.Fill.BackgroundColor = XLColor.LightGray;
            }

            // Data starts at row 3, under the header row; each value is written as its ToString
            // text, so numbers and dates are stored as strings.
            int row = 3;
            foreach (var item in data)
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    worksheet.Cell(row, i + 1).Value = properties[i].GetValue(item)?.ToString();
                }
                row++;
            }

            // row ends one past the last data row, so the bordered range covers headers plus data:
            // 5 items fill rows 3 to 7, row becomes 8 and the range is rows 2 to 7. With no items
            // it covers the header row only.
            var usedRange = worksheet.Range(2, 1, row - 1, properties.Length);
            usedRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            usedRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;

            worksheet.Columns().AdjustToContents();

            // The workbook is saved to memory and returned as bytes; nothing is written to disk.
            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }
    }
}
