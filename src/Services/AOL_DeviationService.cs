/*
 * Data access for deviation records and their actions over one injected AOL_DeviationContext
 * shared by every call on the service. Reads follow the Expand, dynamic filter, order and paging
 * pattern and return unexecuted queries; single reads and the per-deviation action list are
 * untracked. Create, update and delete save at once, and both deletes first detach everything the
 * context tracks through Reset so that only the removal is saved. GenerateNextDeviationNumberAsync
 * derives the next yearly number from stored ones, and exports navigate the browser to server
 * routes.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOL_Deviation;

namespace BriviTro
{
    public class AOL_DeviationService
    {
        private readonly AOL_DeviationContext context;
        private readonly NavigationManager navigationManager;

        private AOL_DeviationContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_DeviationService(AOL_DeviationContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches all tracked entries, dropping unsaved changes; both deletes call it. ToList
        /// copies the entries first because changing their state while enumerating would alter the
        /// sequence.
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

        public async Task ExportDeviationMasterTablesToExcel(Query query = null, string fileName = null)
        {
            // forceLoad true makes the browser request the export route from the server so a file
            // can be returned; the name is URL-encoded, a null or empty one becomes Export, and a
            // non-null query adds its options through ToUrl.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_deviation/deviationmastertables/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_deviation/deviationmastertables/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportDeviationMasterTablesToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_deviation/deviationmastertables/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_deviation/deviationmastertables/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<DeviationMasterTable>> GetDeviationMasterTables(Query query = null)
        {
            // Tracked and deferred: nothing runs until the caller enumerates, and the rows read
            // then stay attached to the shared context.
            var items = Context.DeviationMasterTables.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each comma-separated Expand entry is trimmed and included as a navigation
                    // path, so "A, B" adds two includes; an unknown path fails only when the query
                    // runs.
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        public async Task<DeviationMasterTable> GetDeviationMasterTableById(int id)
        {
            // Untracked copy, so edits to it do not reach the context; no match yields null.
            var items = Context.DeviationMasterTables
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        // Next number of the year: DEV-2026-001, DEV-2026-002, ...
        public async Task<string> GenerateNextDeviationNumberAsync()
        {
            // The year comes from local time, so numbering restarts at 001 when the local year
            // changes.
            var prefix = $"DEV-{DateTime.Now.Year}-";
            var numbers = Context.DeviationMasterTables
                              .Where(i => i.DeviationNumber.StartsWith(prefix))
                              .Select(i => i.DeviationNumber)
                              .ToList();

            // Suffixes are parsed as integers, so DEV-2026-1000 outranks DEV-2026-999 and D3 pads
            // only up to three digits; a non-numeric suffix counts as 0 and a year with no rows
            // gives 0 + 1. E.g. stored 004 and 007 give 8, so the result is DEV-2026-008.
            var next = numbers.Select(n => int.TryParse(n.Substring(prefix.Length), out var number) ? number : 0).DefaultIfEmpty().Max() + 1;

            return await Task.FromResult($"{prefix}{next:D3}");
        }

        public async Task<DeviationMasterTable> CreateDeviationMasterTable(DeviationMasterTable deviationmastertable)
        {
            try
            {
                Context.DeviationMasterTables.Add(deviationmastertable);
                Context.SaveChanges();
            }
            catch
            {
                // Left in the Added state, the failed entity would be inserted again by the next
                // save on this shared context, so it is detached before rethrowing.
                Context.Entry(deviationmastertable).State = EntityState.Detached;
                throw;
            }

            return deviationmastertable;
        }

        public async Task<DeviationMasterTable> UpdateDeviationMasterTable(int id, DeviationMasterTable deviationmastertable)
        {
            // The row is looked up by the Id held on the passed entity.
            var itemToUpdate = Context.DeviationMasterTables
                              .Where(i => i.Id == deviationmastertable.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies the passed object's values onto the tracked row; the Modified state
            // then writes every column.
            entityToUpdate.CurrentValues.SetValues(deviationmastertable);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return deviationmastertable;
        }

        public async Task<DeviationMasterTable> DeleteDeviationMasterTable(int id)
        {
            var itemToDelete = Context.DeviationMasterTables
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            // Reset detaches the row just loaded along with everything else, and Remove attaches
            // it again in the Deleted state, so this SaveChanges deletes this one row and carries
            // no pending change left from earlier calls.
            Reset();
            Context.DeviationMasterTables.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // After a failed save the row stays tracked but Unchanged, so a later save does
                // not retry the delete.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<DeviationAction>> GetDeviationActions(Query query = null)
        {
            var items = Context.DeviationActions.AsQueryable();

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

        public async Task<List<DeviationAction>> GetDeviationActionsByDeviationNumber(string deviationNumber)
        {
            // Untracked list of the deviation's actions in ascending Id order; an unknown number
            // gives an empty list.
            var items = Context.DeviationActions
                              .AsNoTracking()
                              .Where(i => i.DeviationNumber == deviationNumber)
                              .OrderBy(i => i.Id)
                              .ToList();

            return await Task.FromResult(items);
        }

        public async Task<DeviationAction> GetDeviationActionById(int id)
        {
            var items = Context.DeviationActions
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<DeviationAction> CreateDeviationAction(DeviationAction deviationaction)
        {
            try
            {
                Context.DeviationActions.Add(deviationaction);
                Context.SaveChanges();
            }
            catch
            {
                // Detached so a later save on the shared context does not retry the failed insert.
                Context.Entry(deviationaction).State = EntityState.Detached;
                throw;
            }

            return deviationaction;
        }

        public async Task<DeviationAction> UpdateDeviationAction(int id, DeviationAction deviationaction)
        {
            var itemToUpdate = Context.DeviationActions
                              .Where(i => i.Id == deviationaction.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(deviationaction);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return deviationaction;
        }

        public async Task<DeviationAction> DeleteDeviationAction(int id)
        {
            var itemToDelete = Context.DeviationActions
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            // Same detach-then-remove sequence as deleting a deviation record, so only this
            // action's removal is saved.
            Reset();
            Context.DeviationActions.Remove(itemToDelete);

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
