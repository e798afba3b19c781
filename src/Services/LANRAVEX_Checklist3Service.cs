/*
 * Wraps one Entity Framework Core context for the UtilityDailyChecklist set: reads return an
 * unexecuted IQueryable shaped by an optional Radzen Query, single reads are untracked, and
 * create, update and delete each call SaveChanges at once. All methods share the context's change
 * tracker, so entities loaded for update or delete stay tracked until Reset detaches them. The
 * async signatures do no asynchronous work; each body runs synchronously and its result is wrapped
 * in a completed task. Export turns any sequence of rows into an Excel workbook held in memory and
 * returned as bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist3;
using ClosedXML.Excel;

namespace BriviTro
{
    public class LANRAVEX_Checklist3Service
    {
        /// <summary>
        /// Shared by every method; entities loaded or added through it stay tracked across calls
        /// until Reset.
        /// </summary>
        private readonly LANRAVEX_Checklist3Context context;
        private readonly NavigationManager navigationManager;

        private LANRAVEX_Checklist3Context Context
        {
            get
            {
                return this.context;
            }
        }

        public LANRAVEX_Checklist3Service(LANRAVEX_Checklist3Context context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        public void Reset()
        {
            // ToList snapshots the entries before any is detached, so the tracker is not
            // enumerated while it changes. After this, later lookups read current database values
            // instead of reusing tracked instances.
            Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);
        }

        /// <summary>
        /// Filter, then sort, then Skip, then Take, so paging works on the filtered, ordered rows.
        /// For example, Skip 20 and Top 10 yield rows 21 to 30. Reversing the last two steps would
        /// take 10 rows and then skip 20, giving none. A null query leaves items unchanged.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    if (query.FilterParameters != null)
                    {
                        // Filter is a System.Linq.Dynamic.Core expression string, and
                        // FilterParameters supply the values for its @0, @1 placeholders.
                        items = items.Where(query.Filter, query.FilterParameters);
                    }
                    else
                    {
                        items = items.Where(query.Filter);
                    }
                }

                if (!string.IsNullOrEmpty(query.OrderBy))
                {
                    items = items.OrderBy(query.OrderBy);
                }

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

        public async Task<IQueryable<UtilityDailyChecklist>> GetUtilityDailyChecklists(Query query = null)
        {
            var items = Context.UtilityDailyChecklists.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Expand is a comma-separated list of navigation paths. For example, "A, B"
                    // includes "A" and "B" after trimming. Includes are added before filtering and
                    // paging.
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        public async Task<UtilityDailyChecklist> GetUtilityDailyChecklistById(int id)
        {
            // Untracked, so editing the result does not change the context. Returns null when no
            // row has this id.
            var itemToReturn = Context.UtilityDailyChecklists.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<UtilityDailyChecklist> CreateUtilityDailyChecklist(UtilityDailyChecklist utilitydailychecklist)
        {
            try
            {
                Context.UtilityDailyChecklists.Add(utilitydailychecklist);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed entity keeps it from staying Added and being sent again by
                // the next SaveChanges.
                Context.Entry(utilitydailychecklist).State = EntityState.Detached;
                throw;
            }

            return utilitydailychecklist;
        }

        public async Task<UtilityDailyChecklist> UpdateUtilityDailyChecklist(int id, UtilityDailyChecklist utilitydailychecklist)
        {
            // The lookup uses the Id on the incoming entity and throws if that row is gone.
            var itemToUpdate = Context.UtilityDailyChecklists.Where(i => i.Id == utilitydailychecklist.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies the incoming scalar values onto the tracked instance. Marking it
            // Modified makes the update write every property.
            entityToUpdate.CurrentValues.SetValues(utilitydailychecklist);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return utilitydailychecklist;
        }

        public async Task<UtilityDailyChecklist> DeleteUtilityDailyChecklist(int id)
        {
            var itemToDelete = Context.UtilityDailyChecklists.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.UtilityDailyChecklists.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resets the entity from Deleted to Unchanged so a later SaveChanges does not
                // retry the delete.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<byte[]> ExportUtilityDailyChecklistsToExcel(IEnumerable<UtilityDailyChecklist> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("UtilityDailyReport");
                // One column per public property, found by reflection. Row 1 holds the property
                // names and data starts at row 2; for example, five properties fill columns A to
                // E.
                var properties = typeof(UtilityDailyChecklist).GetProperties();
                for (int j = 0; j < properties.Length; j++)
                {
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        // Values are written as text, and a null property leaves its cell empty.
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    // The workbook is saved into memory, and the returned bytes are the whole
                    // .xlsx file.
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
