/*
 * Reads and writes six sets of project records (masters, tasks, approvals, closures, documents and
 * validations) through one shared AOL_ProjectContext. Each set gets a deferred list query built
 * from Include paths and ApplyQuery, plus an untracked lookup by Id; approvals, closures and
 * validations can also be looked up by their ProjectId string. Creates first query for a row with
 * the same Id and refuse duplicates, then add and save at once. Updates copy values onto the
 * tracked row, deletes remove it, and failed creates and deletes reset the entry so the shared
 * context stays usable. Export methods only redirect the browser to server export routes.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOL_Project;

namespace BriviTro
{
    public class AOL_ProjectService
    {
        /// <summary>
        /// The single change tracker behind every method, so a failed save in one method can leave
        /// entries that affect the next save unless they are reset.
        /// </summary>
        private readonly AOL_ProjectContext context;
        /// <summary>
        /// Used only by the export methods, to send the browser to server export routes.
        /// </summary>
        private readonly NavigationManager navigationManager;

        private AOL_ProjectContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_ProjectService(AOL_ProjectContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entity so that later queries reload from the database; the list
        /// is built first so that state changes do not disturb the enumeration.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// Adds Dynamic LINQ operators to the caller's query through ref without executing it; a
        /// null query leaves the sequence as it was.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    // FilterParameters supply values for placeholders such as @0 in the filter
                    // string; without them the filter must be self-contained.
                    if (query.FilterParameters != null)
                        items = items.Where(query.Filter, query.FilterParameters);
                    else
                        items = items.Where(query.Filter);
                }
                // Sorting precedes Skip and Take, so paging counts rows in sorted order.
                if (!string.IsNullOrEmpty(query.OrderBy))
                    items = items.OrderBy(query.OrderBy);

                // Skip 40 followed by Top 20 returns rows 41 to 60 of the filtered, sorted set.
                if (query.Skip.HasValue)
                    items = items.Skip(query.Skip.Value);

                if (query.Top.HasValue)
                    items = items.Take(query.Top.Value);
            }
        }

        public async Task ExportProjectsMastersToExcel(Query query = null, string fileName = null)
        {
            // forceLoad true bypasses client routing, so the server route produces the download. A
            // file name "Plan A" is encoded as 'Plan%20A', a null or empty name becomes 'Export',
            // and a non-null query is appended through ToUrl.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectsmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectsmasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Uses the same URL scheme as the Excel export, on the csv route.
        /// </summary>
        public async Task ExportProjectsMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectsmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectsmasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<ProjectsMaster>> GetProjectsMasters(Query query = null)
        {
            var items = Context.ProjectsMasters.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each trimmed Expand entry becomes an Include path, so "First, Second" loads
                    // both navigations.
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                // Includes are attached before ApplyQuery, so filtering and paging run over the
                // expanded query.
                ApplyQuery(ref items, query);
            }

            // Task.FromResult wraps the IQueryable, which stays unexecuted until the caller
            // enumerates it.
            return await Task.FromResult(items);
        }

        /// <summary>
        /// Returns an untracked master with this Id, or null, so edits to the result are not saved
        /// unless passed back to an update.
        /// </summary>
        public async Task<ProjectsMaster> GetProjectsMasterById(int id)
        {
            var items = Context.ProjectsMasters
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectsMaster> CreateProjectsMaster(ProjectsMaster projectsmaster)
        {
            // This tracked lookup guards against a duplicate Id: for a new entity whose Id is
            // still 0, the check passes unless a stored row has Id 0.
            var existingItem = Context.ProjectsMasters
                              .Where(i => i.Id == projectsmaster.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            // Saving happens immediately after Add, so the new row is committed before the method
            // returns.
            try
            {
                Context.ProjectsMasters.Add(projectsmaster);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the entity keeps the failed insert from staying in Added state and
                // being retried by a later SaveChanges on this shared context.
                Context.Entry(projectsmaster).State = EntityState.Detached;
                throw;
            }

            return projectsmaster;
        }

        public async Task<ProjectsMaster> UpdateProjectsMaster(int id, ProjectsMaster projectsmaster)
        {
            // The row is found by the Id on the passed entity and loaded tracked, so its entry can
            // be overwritten.
            var itemToUpdate = Context.ProjectsMasters
                              .Where(i => i.Id == projectsmaster.Id)
                              .FirstOrDefault();

            // A row deleted since the caller read it produces this exception instead of an insert.
            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies property values from the passed entity onto the tracked instance;
            // navigation properties are not copied.
            entityToUpdate.CurrentValues.SetValues(projectsmaster);
            // The Modified state makes the UPDATE include every mapped column.
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            // Returns the caller's instance, which stays untracked; the tracked copy remains in
            // the context.
            return projectsmaster;
        }

        public async Task<ProjectsMaster> DeleteProjectsMaster(int id)
        {
            // Loads the row tracked so that Remove can mark it Deleted; a missing id raises the
            // same exception as the update.
            var itemToDelete = Context.ProjectsMasters
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ProjectsMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restoring Unchanged removes the pending delete, so the failed removal is not
                // replayed by the next save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            // After a successful save the returned object is detached and no longer backed by a
            // row.
            return itemToDelete;
        }

        public async Task ExportProjectTasksToExcel(Query query = null, string fileName = null)
        {
            // Redirects with forceLoad to the task export route; an empty or null name falls back
            // to 'Export'.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projecttasks/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projecttasks/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportProjectTasksToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projecttasks/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projecttasks/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Deferred task query: Include paths from Expand are attached first, then filter, order
        /// and paging.
        /// </summary>
        public async Task<IQueryable<ProjectTask>> GetProjectTasks(Query query = null)
        {
            var items = Context.ProjectTasks.AsQueryable();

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
        /// Returns the untracked task with this Id, or null.
        /// </summary>
        public async Task<ProjectTask> GetProjectTaskById(int id)
        {
            var items = Context.ProjectTasks
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectTask> CreateProjectTask(ProjectTask projecttask)
        {
            // Refuses a task whose Id already exists, before anything is added to the context.
            var existingItem = Context.ProjectTasks
                              .Where(i => i.Id == projecttask.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            try
            {
                Context.ProjectTasks.Add(projecttask);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed task keeps it from being inserted again by the next save in
                // this shared context.
                Context.Entry(projecttask).State = EntityState.Detached;
                throw;
            }

            return projecttask;
        }

        public async Task<ProjectTask> UpdateProjectTask(int id, ProjectTask projecttask)
        {
            var itemToUpdate = Context.ProjectTasks
                              .Where(i => i.Id == projecttask.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Overwrites the tracked task with the passed values and marks the entry fully
            // Modified.
            entityToUpdate.CurrentValues.SetValues(projecttask);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return projecttask;
        }

        public async Task<ProjectTask> DeleteProjectTask(int id)
        {
            var itemToDelete = Context.ProjectTasks
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ProjectTasks.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // The failed delete is undone in the change tracker by returning the entry to
                // Unchanged; the error is rethrown.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task ExportProjectApprovalsToExcel(Query query = null, string fileName = null)
        {
            // Approvals use their own export route, built with the same file name encoding and
            // query handling as the other exports.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectapprovals/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectapprovals/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportProjectApprovalsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectapprovals/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectapprovals/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Deferred approval query; rows are read and tracked only when enumerated.
        /// </summary>
        public async Task<IQueryable<ProjectApproval>> GetProjectApprovals(Query query = null)
        {
            var items = Context.ProjectApprovals.AsQueryable();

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

        public async Task<ProjectApproval> GetProjectApprovalById(int id)
        {
            var items = Context.ProjectApprovals
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Matches on the ProjectId string rather than the numeric Id; with no ordering, if several
        /// approvals share a ProjectId the one returned is whichever the database yields first.
        /// </summary>
        public async Task<ProjectApproval> GetProjectApprovalByProjectId(string projectId)
        {
            var items = Context.ProjectApprovals
                              .AsNoTracking()
                              .Where(i => i.ProjectId == projectId);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectApproval> CreateProjectApproval(ProjectApproval projectapproval)
        {
            // The duplicate check compares numeric Ids only, so a second approval for the same
            // ProjectId is not rejected here.
            var existingItem = Context.ProjectApprovals
                              .Where(i => i.Id == projectapproval.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            try
            {
                Context.ProjectApprovals.Add(projectapproval);
                Context.SaveChanges();
            }
            catch
            {
                // Detaches the failed approval so it does not stay queued as Added in the shared
                // context.
                Context.Entry(projectapproval).State = EntityState.Detached;
                throw;
            }

            return projectapproval;
        }

        public async Task<ProjectApproval> UpdateProjectApproval(int id, ProjectApproval projectapproval)
        {
            var itemToUpdate = Context.ProjectApprovals
                              .Where(i => i.Id == projectapproval.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Values from the passed approval replace the tracked row's values before the full
            // UPDATE.
            entityToUpdate.CurrentValues.SetValues(projectapproval);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return projectapproval;
        }

        public async Task<ProjectApproval> DeleteProjectApproval(int id)
        {
            var itemToDelete = Context.ProjectApprovals
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ProjectApprovals.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Returning the entry to Unchanged cancels the queued deletion of the approval
                // after the failed save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task ExportProjectClosuresToExcel(Query query = null, string fileName = null)
        {
            // Closure export route; the encoded file name, or 'Export', is embedded in the route
            // text.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectclosures/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectclosures/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportProjectClosuresToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectclosures/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectclosures/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Builds the closure query with Include paths first, then ApplyQuery, and returns it
        /// unexecuted.
        /// </summary>
        public async Task<IQueryable<ProjectClosure>> GetProjectClosures(Query query = null)
        {
            var items = Context.ProjectClosures.AsQueryable();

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

        public async Task<ProjectClosure> GetProjectClosureById(int id)
        {
            var items = Context.ProjectClosures
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Looks up an untracked closure by its ProjectId string; null when no closure exists for
        /// that project.
        /// </summary>
        public async Task<ProjectClosure> GetProjectClosureByProjectId(string projectId)
        {
            var items = Context.ProjectClosures
                              .AsNoTracking()
                              .Where(i => i.ProjectId == projectId);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectClosure> CreateProjectClosure(ProjectClosure projectclosure)
        {
            // Stops with an exception if a closure with the same Id is already stored.
            var existingItem = Context.ProjectClosures
                              .Where(i => i.Id == projectclosure.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            try
            {
                Context.ProjectClosures.Add(projectclosure);
                Context.SaveChanges();
            }
            catch
            {
                // The failed closure insert is detached so later saves do not repeat it.
                Context.Entry(projectclosure).State = EntityState.Detached;
                throw;
            }

            return projectclosure;
        }

        public async Task<ProjectClosure> UpdateProjectClosure(int id, ProjectClosure projectclosure)
        {
            var itemToUpdate = Context.ProjectClosures
                              .Where(i => i.Id == projectclosure.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Copies the passed closure onto the tracked row; the whole entry is then written.
            entityToUpdate.CurrentValues.SetValues(projectclosure);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return projectclosure;
        }

        public async Task<ProjectClosure> DeleteProjectClosure(int id)
        {
            var itemToDelete = Context.ProjectClosures
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ProjectClosures.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restores Unchanged so the closure is no longer queued for deletion after the
                // failed save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task ExportProjectDocumentsToExcel(Query query = null, string fileName = null)
        {
            // Document export route, using the same file name defaulting and query URL handling.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectdocuments/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectdocuments/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportProjectDocumentsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_project/projectdocuments/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_project/projectdocuments/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Deferred document query with optional Include paths, filter, order and paging.
        /// </summary>
        public async Task<IQueryable<ProjectDocument>> GetProjectDocuments(Query query = null)
        {
            var items = Context.ProjectDocuments.AsQueryable();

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
        /// Returns the untracked document with this Id, or null.
        /// </summary>
        public async Task<ProjectDocument> GetProjectDocumentById(int id)
        {
            var items = Context.ProjectDocuments
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectDocument> CreateProjectDocument(ProjectDocument projectdocument)
        {
            // Rejects a document whose Id is already present before adding it.
            var existingItem = Context.ProjectDocuments
                              .Where(i => i.Id == projectdocument.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            try
            {
                Context.ProjectDocuments.Add(projectdocument);
                Context.SaveChanges();
            }
            catch
            {
                // Detaches the failed document insert, keeping the shared context free of the
                // rejected entity.
                Context.Entry(projectdocument).State = EntityState.Detached;
                throw;
            }

            return projectdocument;
        }

        public async Task<ProjectDocument> UpdateProjectDocument(int id, ProjectDocument projectdocument)
        {
            var itemToUpdate = Context.ProjectDocuments
                              .Where(i => i.Id == projectdocument.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // The tracked document receives the passed values and is saved as fully Modified.
            entityToUpdate.CurrentValues.SetValues(projectdocument);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return projectdocument;
        }

        public async Task<ProjectDocument> DeleteProjectDocument(int id)
        {
            var itemToDelete = Context.ProjectDocuments
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ProjectDocuments.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Cancels the document's pending deletion in the tracker when the save throws.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        /// <summary>
        /// Deferred validation query, with Include paths attached before filter, order and paging.
        /// </summary>
        public async Task<IQueryable<ProjectValidation>> GetProjectValidations(Query query = null)
        {
            var items = Context.ProjectValidations.AsQueryable();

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
        /// Returns the untracked validation with this Id, or null.
        /// </summary>
        public async Task<ProjectValidation> GetProjectValidationById(int id)
        {
            var items = Context.ProjectValidations
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectValidation> GetProjectValidationByProjectId(string projectId)
        {
            var items = Context.ProjectValidations
                              .AsNoTracking()
                              .Where(i => i.ProjectId == projectId);

            // Returns the first untracked validation whose ProjectId matches; with no ordering,
            // the choice among several matches is up to the database.
            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<ProjectValidation> CreateProjectValidation(ProjectValidation projectvalidation)
        {
            // The Id check runs before Add, so an existing validation causes an exception and
            // nothing is saved.
            var existingItem = Context.ProjectValidations
                              .Where(i => i.Id == projectvalidation.Id)
                              .FirstOrDefault();

            if (existingItem != null)
            {
               throw new Exception("Item already available");
            }

            try
            {
                Context.ProjectValidations.Add(projectvalidation);
                Context.SaveChanges();
            }
            catch
            {
                // Detaches the failed validation insert so the next save on the shared context
                // does not retry it.
                Context.Entry(projectvalidation).State = EntityState.Detached;
                throw;
            }

            return projectvalidation;
        }

        public async Task<ProjectValidation> UpdateProjectValidation(int id, ProjectValidation projectvalidation)
        {
            var itemToUpdate = Context.ProjectValidations
                              .Where(i => i.Id == projectvalidation.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Overwrites the tracked validation with the passed values; the Modified state then
            // writes every column.
            entityToUpdate.CurrentValues.SetValues(projectvalidation);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            // Returns the caller's validation instance, which is not attached to the context.
            return projectvalidation;
        }
    }
}
