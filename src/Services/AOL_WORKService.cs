/*
 * Wraps an Entity Framework context for WorkLog records with a list query shaped by a Radzen
 * Query, a lookup by id, create, update and delete calls that save at once, and an Excel export.
 * GetWorkLogs adds the Expand includes first and then hands the query to ApplyQuery, which adds
 * filter, order, skip and take in that order. The write methods share one context's change
 * tracker. When a save fails, they restore the entity's state so a later save on the same context
 * does not repeat the failed change.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_WORK;
using ClosedXML.Excel;

namespace BriviTro
{
    public class AOL_WORKService
    {
        private readonly AOL_WORKContext context;

        private AOL_WORKContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_WORKService(AOL_WORKContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// ToList copies the entries first, because setting State to Detached removes an entry from
        /// the tracker that the query is reading.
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

                // Skip comes before Take, so Skip 20 with Top 10 yields rows 21 to 30 of the
                // ordered set.
                if (query.Skip.HasValue)
                    items = items.Skip(query.Skip.Value);

                if (query.Top.HasValue)
                    items = items.Take(query.Top.Value);
            }
        }

        public async Task<IQueryable<WorkLog>> GetWorkLogs(Query filter = null)
        {
            var items = Context.WorkLogs.AsQueryable();

            if (filter != null)
            {
                // Expand is a comma list of navigation paths, and each piece is trimmed, so "A, B"
                // includes both A and B.
                if (!string.IsNullOrEmpty(filter.Expand))
                {
                    foreach (var p in filter.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, filter);
            }

            // The query is returned unexecuted, and rows load only when the caller enumerates it.
            return await Task.FromResult(items);
        }

        public async Task<WorkLog> GetWorkLogById(int id)
        {
            // AsNoTracking keeps the returned entity out of the change tracker. FirstOrDefault
            // yields null when no row has the id.
            var items = Context.WorkLogs
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<WorkLog> CreateWorkLog(WorkLog worklog)
        {
            try
            {
                Context.WorkLogs.Add(worklog);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching drops the failed Added entry, so the next SaveChanges on this shared
                // context does not try to insert it again.
                Context.Entry(worklog).State = EntityState.Detached;
                throw;
            }

            return worklog;
        }

        public async Task<WorkLog> UpdateWorkLog(int id, WorkLog worklog)
        {
            var itemToUpdate = Context.WorkLogs
                              .Where(i => i.Id == worklog.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies matching property values from the passed worklog onto the tracked
            // row. Marking the row Modified makes SaveChanges write all of its columns.
            entityToUpdate.CurrentValues.SetValues(worklog);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return worklog;
        }

        public async Task<WorkLog> DeleteWorkLog(int id)
        {
            var itemToDelete = Context.WorkLogs
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.WorkLogs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resetting to Unchanged cancels the pending removal, so the row stays tracked and
                // a later save does not delete it.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // The photos (byte[]) stay out of the sheet.
        public async Task<byte[]> ExportWorkLogsToExcel(List<WorkLog> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("WorkLogs");
                // The property array is built once and orders both the header and every data row,
                // so column j + 1 always matches properties[j].
                var properties = typeof(WorkLog).GetProperties().Where(p => p.PropertyType != typeof(byte[])).ToArray();
                for (int j = 0; j < properties.Length; j++)
                {
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                // Row 1 holds the headers, so data starts at row 2. An empty list yields a sheet
                // with only the header row.
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        // Null values become empty cells through ?.ToString(). Other values are
                        // written as text, so numbers and dates land in their string form.
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    // The workbook is saved to memory, and its bytes are returned as an .xlsx
                    // file.
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
