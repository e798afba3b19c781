/*
 * Stores and queries audit trail rows through one injected EF Core context, with a composable
 * Radzen-shaped query, an untracked lookup by id, and create, update and delete that save at once.
 * The export methods only build an export path and force a full browser navigation to it.
 * TrackAuditAsync compares two snapshots property by property and queues one row per difference,
 * stamped with the caller's identity, the machine name and the request's remote IP, then saves
 * them together.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.Audit_Trail;

namespace BriviTro
{
    public class Audit_TrailService
    {
        private readonly Audit_TrailContext context;
        private readonly NavigationManager navigationManager;
        private readonly IHttpContextAccessor httpContextAccessor;

        private Audit_TrailContext Context
        {
            get
            {
                return this.context;
            }
        }

        public Audit_TrailService(Audit_TrailContext context, NavigationManager navigationManager, IHttpContextAccessor httpContextAccessor)
        {
            this.context = context;
            this.navigationManager = navigationManager;
            this.httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Detaching all tracked entries drops pending changes and forces fresh reads.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// Filter, sort, skip and take run in that order: Skip 40 with Top 20 returns rows 41 to 60
        /// of the sorted, filtered result.
        /// </summary>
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

        public async Task ExportAuditTrailsToExcel(Query query = null, string fileName = null)
        {
            // The file name is URL-encoded into the path, or Export is used when none is given,
            // giving fileName='Export'. A Query adds its options through ToUrl, and forceLoad true
            // makes the browser issue a real request instead of client-side routing.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/audit_trail/audittrails/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/audit_trail/audittrails/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportAuditTrailsToCSV(Query query = null, string fileName = null)
        {
            // The URL has the same shape as the Excel export but ends in csv instead of excel.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/audit_trail/audittrails/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/audit_trail/audittrails/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<AuditTrail>> GetAuditTrails(Query query = null)
        {
            var items = Context.AuditTrails.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each comma-separated, trimmed Expand entry becomes an Include ahead of
                    // filtering and paging.
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // The query stays unexecuted until the caller enumerates it.
            return await Task.FromResult(items);
        }

        public async Task<AuditTrail> GetAuditTrailById(long id)
        {
            var items = Context.AuditTrails
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            // The lookup is untracked and returns null when no row has this id.
            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<AuditTrail> CreateAuditTrail(AuditTrail audittrail)
        {
            try
            {
                Context.AuditTrails.Add(audittrail);
                Context.SaveChanges();
            }
            catch
            {
                // A failed insert is detached so it is not left Added and resent by a later save.
                Context.Entry(audittrail).State = EntityState.Detached;
                throw;
            }

            return audittrail;
        }

        public async Task<AuditTrail> UpdateAuditTrail(long id, AuditTrail audittrail)
        {
            var itemToUpdate = Context.AuditTrails
                              .Where(i => i.Id == audittrail.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Incoming values overwrite the tracked row loaded by audittrail.Id, and setting
            // Modified makes the update write every column.
            entityToUpdate.CurrentValues.SetValues(audittrail);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return audittrail;
        }

        public async Task<AuditTrail> DeleteAuditTrail(long id)
        {
            var itemToDelete = Context.AuditTrails
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.AuditTrails.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Setting the entry back to Unchanged keeps a later SaveChanges from retrying the
                // removal.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // One row per changed property; with no old values, one row per property that has a value.
        public async Task TrackAuditAsync<T>(T oldValues, T newValues, string operationType, string performedByEmail, string performedByRole, string moduleName, string recordId) where T : class
        {
            // Values are compared as ToString text, so two nulls, or two values with equal text,
            // count as unchanged. newValues must not be null, since each property is read from it.
            foreach (var property in typeof(T).GetProperties())
            {
                var oldValue = oldValues == null ? null : property.GetValue(oldValues)?.ToString();
                var newValue = property.GetValue(newValues)?.ToString();
                if (oldValue == newValue)
                    continue;

                // Example: if old Status is Open and new Status is Closed with all else equal, one
                // row is queued with FieldName Status, OldValue Open and NewValue Closed.
                // IpAddress is null when there is no current HTTP context.
                Context.AuditTrails.Add(new AuditTrail
                {
                    EntryId = recordId,
                    ActionType = operationType,
                    FieldName = property.Name,
                    OldValue = oldValue,
                    NewValue = newValue,
                    ChangedBy = performedByEmail,
                    UserRole = performedByRole,
                    SystemName = moduleName,
                    MachineName = Environment.MachineName,
                    IpAddress = httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString()
                });
            }

            // One SaveChangesAsync writes all queued rows together with any other pending change
            // in this context; with no differences, nothing new is added.
            await Context.SaveChangesAsync();
        }
    }
}
