/*
 * Reads and writes PrpoTracking rows through one shared AOL_PRPOContext and starts CSV or Excel
 * exports by browser navigation. The list read returns an IQueryable that the caller can keep
 * composing, single reads are untracked, and writes save at once. Create and delete reset the
 * entry state after a failed save before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_PRPO;

namespace BriviTro
{
    public class AOL_PRPOService
    {
        /// <summary>
        /// Every change these methods make is tracked and saved through this one context; Reset is
        /// the only member here that clears it.
        /// </summary>
        private readonly AOL_PRPOContext context;
        private readonly NavigationManager navigationManager;

        private AOL_PRPOContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_PRPOService(AOL_PRPOContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        public void Reset()
        {
            // Lists the entries first and then detaches each one, leaving the context empty so
            // that later reads go to the database.
            Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);
        }

        /// <summary>
        /// Applies filter, order, skip and take in that order: Skip 0 and Top 10 return the first
        /// ten rows after sorting, and a null query changes nothing.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    if (query.FilterParameters != null)
                    {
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

        public async Task ExportPrpoTrackingsToExcel(Query query = null, string fileName = null)
        {
            // Navigates with forceLoad true so that the server export route answers with the file;
            // the name is URL encoded and defaults to 'Export' when it is null or empty.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/AOL_PRPO/prpotrackings/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/AOL_PRPO/prpotrackings/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportPrpoTrackingsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/AOL_PRPO/prpotrackings/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/AOL_PRPO/prpotrackings/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<PrpoTracking>> GetPrpoTrackings(Query query = null)
        {
            var items = Context.PrpoTrackings.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each comma-separated Expand entry is trimmed and passed to Include as a
                    // navigation path before filtering and paging.
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // The query is returned unexecuted; it reads and tracks rows only when it is
            // enumerated.
            return await Task.FromResult(items);
        }

        public async Task<PrpoTracking> GetPrpoTrackingById(int id)
        {
            var items = Context.PrpoTrackings
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            // Returns the untracked row with this Id, or null when none exists.
            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<PrpoTracking> CreatePrpoTracking(PrpoTracking prpotracking)
        {
            try
            {
                Context.PrpoTrackings.Add(prpotracking);
                Context.SaveChanges();
            }
            catch
            {
                // Detaches the failed insert so that the next SaveChanges on this context does not
                // retry it, then lets the error reach the caller.
                Context.Entry(prpotracking).State = EntityState.Detached;
                throw;
            }

            return prpotracking;
        }

        public async Task<PrpoTracking> UpdatePrpoTracking(int id, PrpoTracking prpotracking)
        {
            var itemToUpdate = Context.PrpoTrackings
                              .Where(i => i.Id == prpotracking.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Copies the passed entity's values onto the tracked row, whose entry is then marked
            // fully Modified so every column is written.
            entityToUpdate.CurrentValues.SetValues(prpotracking);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return prpotracking;
        }

        public async Task<PrpoTracking> DeletePrpoTracking(int id)
        {
            var itemToDelete = Context.PrpoTrackings
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.PrpoTrackings.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Returning the entry to Unchanged withdraws the pending delete after a failed
                // save; the exception still propagates.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
