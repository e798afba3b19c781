/*
 * Reads and updates the locally stored Azure AD user list through one injected
 * AOL_Azure_UserContext and refreshes it from AzureAdReadService. Reads use the same Expand,
 * dynamic filter and paging pattern as the other services, exports navigate the browser to server
 * routes, and updates copy every property onto the tracked row. SyncAzureAdUsersAsync merges the
 * users it reads into the table in a single save, and GetEmailByDisplayNameAsync looks up an email
 * by display name.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Azure_User;
using BriviTro.Services;

namespace BriviTro
{
    public class AOL_Azure_UserService
    {
        private readonly AOL_Azure_UserContext context;
        private readonly AzureAdReadService azureAdReadService;
        private readonly NavigationManager navigationManager;

        private AOL_Azure_UserContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_Azure_UserService(AOL_Azure_UserContext context, AzureAdReadService azureAdReadService, NavigationManager navigationManager)
        {
            this.context = context;
            this.azureAdReadService = azureAdReadService;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Filter, order, Skip and Take are applied in that order, so paging counts only filtered
        /// rows.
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

        public async Task ExportAzureAdUsersToExcel(Query query = null, string fileName = null)
        {
            // forceLoad sends a real browser request so the server can return the file; a null or
            // empty name becomes Export and a given one is URL-encoded.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_azure_user/azureadusers/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_azure_user/azureadusers/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportAzureAdUsersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/aol_azure_user/azureadusers/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/aol_azure_user/azureadusers/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<AzureAdUser>> GetAzureAdUsers(Query query = null)
        {
            var items = Context.AzureAdUsers.AsQueryable();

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

        public async Task<AzureAdUser> GetAzureAdUserById(int id)
        {
            // Untracked read; no match yields null.
            var items = Context.AzureAdUsers
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<AzureAdUser> UpdateAzureAdUser(int id, AzureAdUser azureaduser)
        {
            var itemToUpdate = Context.AzureAdUsers
                              .Where(i => i.Id == azureaduser.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies every property of the passed user and the Modified state writes all
            // columns.
            entityToUpdate.CurrentValues.SetValues(azureaduser);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return azureaduser;
        }

        // Adds the users Azure AD has that are not here yet (by user principal name) and updates the others.
        public async Task<int> SyncAzureAdUsersAsync()
        {
            var users = await azureAdReadService.ReadUsersAsync();
            // Loads every stored user with tracking, so changes made to matched rows are saved by
            // the single SaveChangesAsync below.
            var existing = Context.AzureAdUsers.ToList();

            foreach (var dto in users)
            {
                // Matching runs in memory with C# string equality, so it is case-sensitive: a
                // principal name differing only in case is added as a new row. Rows added in this
                // loop are not in existing, so later items in the same run do not match them.
                var user = existing.FirstOrDefault(i => i.UserPrincipalName == dto.UserPrincipalName);
                if (user == null)
                {
                    user = new AzureAdUser();
                    Context.AzureAdUsers.Add(user);
                }
                else
                {
                    // SyncedOn is stamped in UTC only on rows that were already stored; new rows
                    // keep whatever default AzureAdUser gives it.
                    user.SyncedOn = DateTime.UtcNow;
                }

                // These five fields are overwritten from the directory on every sync, for new and
                // existing rows alike; other columns are left as they are.
                user.DisplayName = dto.DisplayName;
                user.Email = dto.Email;
                user.UserPrincipalName = dto.UserPrincipalName;
                user.MobilePhone = dto.MobilePhone;
                user.Department = dto.Department;
            }

            // One save covers all inserts and updates; e.g. 3 users read with 2 already stored
            // adds 1, updates 2 and returns 3, the number read rather than the number changed.
            await Context.SaveChangesAsync();
            return users.Count;
        }

        public async Task<string> GetEmailByDisplayNameAsync(string displayName)
        {
            // Exact display-name match; no match returns null, and with several matching users no
            // ordering decides whose email comes back.
            var user = Context.AzureAdUsers
                              .AsNoTracking()
                              .FirstOrDefault(i => i.DisplayName == displayName);

            return await Task.FromResult(user?.Email);
        }
    }
}
