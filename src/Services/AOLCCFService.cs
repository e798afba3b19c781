/*
 * Data access for change control records and their actions, all through one injected AOLCCFContext
 * whose change tracker is shared by every call on the service. List reads start from a set, add
 * Include paths named in Query.Expand, hand off to ApplyQuery for dynamic filtering, ordering and
 * paging, and return the query unexecuted. Single reads run without tracking; create, update and
 * delete save at once and, when a save fails, reset the tracker entry so the failed change is not
 * sent again. Export methods only navigate the browser to server export routes.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOLCCF;

namespace BriviTro
{
    public class AOLCCFService
    {
        /// <summary>
        /// One context for the service's lifetime; entities loaded by tracked queries stay attached
        /// between calls until Reset detaches them.
        /// </summary>
        private readonly AOLCCFContext context;
        private readonly NavigationManager navigationManager;

        private AOLCCFContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOLCCFService(AOLCCFContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry so later queries load fresh rows and pending changes are
        /// dropped; ToList copies the entries first because changing their state while enumerating
        /// the tracker would alter the sequence being read.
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

        public async Task ExportChangeControlMastersToExcel(Query query = null, string fileName = null)
        {
            // forceLoad true makes the browser send a real request to the export route instead of
            // routing on the client, so the server can return a file. The name is URL-encoded ("Q1
            // CCF" becomes "Q1%20CCF"), a null or empty name becomes Export, and a non-null query
            // adds its options to the URL through ToUrl.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aolccf/changecontrolmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aolccf/changecontrolmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChangeControlMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aolccf/changecontrolmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aolccf/changecontrolmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChangeControlActionsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aolccf/changecontrolactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aolccf/changecontrolactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportChangeControlActionsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aolccf/changecontrolactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aolccf/changecontrolactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ChangeControlMaster>> GetChangeControlMasters(Query query = null)
        {
            // Tracking stays on, so rows the caller enumerates remain attached to the shared
            // context.
            var items = Context.ChangeControlMasters.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Expand is a comma-separated list of navigation paths, each trimmed and
                    // included by name, so "A, B" adds Include("A") and Include("B"); an unknown
                    // path fails when the query runs, not here.
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // Nothing has run yet; the query executes when the caller enumerates or counts it.
            return await Task.FromResult(items);
        }

        public async Task<ChangeControlMaster> GetChangeControlMasterById(int id)
        {
            // Without tracking the returned entity is a detached copy, so edits to it do not reach
            // the context; no match yields null.
            var items = Context.ChangeControlMasters
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        // CCF-{year}-{NNN}, the form CAPAHome shows ("CCF-2024-010"), counting on from the highest number of the year.
        public async Task<string> GenerateNextCcfNumberAsync()
        {
            // The year comes from local time, so numbering restarts at 001 when the local year
            // changes.
            var prefix = $"CCF-{DateTime.Now.Year}-";
            // Only numbers of the current year are read; StartsWith is filtered in the database
            // and the suffixes are parsed in memory after ToList.
            var numbers = Context.ChangeControlMasters
                              .Where(i => i.CcfNumber.StartsWith(prefix))
                              .Select(i => i.CcfNumber)
                              .ToList();

            // Suffixes compare as integers, not strings, so CCF-2024-1000 ranks above
            // CCF-2024-999; a non-integer suffix counts as 0, and with no rows for the year
            // DefaultIfEmpty gives 0, so the result is 001. E.g. stored 009 and 010 give 10 + 1,
            // formatted by D3 as CCF-2024-011.
            var next = numbers.Select(n => int.TryParse(n.Substring(prefix.Length), out var number) ? number : 0).DefaultIfEmpty().Max() + 1;

            return await Task.FromResult($"{prefix}{next:D3}");
        }

        public async Task<ChangeControlMaster> CreateChangeControlMaster(ChangeControlMaster changecontrolmaster)
        {
            try
            {
                Context.ChangeControlMasters.Add(changecontrolmaster);
                Context.SaveChanges();
            }
            catch
            {
                // Left alone, the entity would stay Added and be inserted again by the next save
                // on this shared context, so it is detached before rethrowing.
                Context.Entry(changecontrolmaster).State = EntityState.Detached;
                throw;
            }

            // The same instance is returned, carrying any values the store generated during the
            // save.
            return changecontrolmaster;
        }

        public async Task<ChangeControlMaster> UpdateChangeControlMaster(int id, ChangeControlMaster changecontrolmaster)
        {
            // The row is looked up by the Id held on the passed entity.
            var itemToUpdate = Context.ChangeControlMasters
                              .Where(i => i.Id == changecontrolmaster.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies the passed object's property values onto the tracked row, and the
            // Modified state puts every column into the UPDATE, changed or not.
            entityToUpdate.CurrentValues.SetValues(changecontrolmaster);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            // Returns the caller's object, not the tracked entity.
            return changecontrolmaster;
        }

        public async Task<ChangeControlMaster> DeleteChangeControlMaster(int id)
        {
            var itemToDelete = Context.ChangeControlMasters
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.ChangeControlMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // After a failed save the entity goes back to Unchanged so a later save does not
                // retry its delete; it stays tracked.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<ChangeControlAction>> GetChangeControlActions(Query query = null)
        {
            var items = Context.ChangeControlActions.AsQueryable();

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

        public async Task<List<ChangeControlAction>> GetActionsByCcfNumber(string ccfNumber)
        {
            // Every action whose CcfNumber equals the argument, untracked and materialized, in no
            // specified order; an unknown number gives an empty list.
            var items = Context.ChangeControlActions
                              .AsNoTracking()
                              .Where(i => i.CcfNumber == ccfNumber);

            return await Task.FromResult(items.ToList());
        }

        public async Task<ChangeControlAction> GetChangeControlActionById(int id)
        {
            var items = Context.ChangeControlActions
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ChangeControlAction> CreateChangeControlAction(ChangeControlAction changecontrolaction)
        {
            try
            {
                Context.ChangeControlActions.Add(changecontrolaction);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(changecontrolaction).State = EntityState.Detached;
                throw;
            }

            return changecontrolaction;
        }

        public async Task<ChangeControlAction> UpdateChangeControlAction(int id, ChangeControlAction changecontrolaction)
        {
            var itemToUpdate = Context.ChangeControlActions
                              .Where(i => i.Id == changecontrolaction.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(changecontrolaction);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return changecontrolaction;
        }

        public async Task<ChangeControlAction> DeleteChangeControlAction(int id)
        {
            var itemToDelete = Context.ChangeControlActions
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.ChangeControlActions.Remove(itemToDelete);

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
