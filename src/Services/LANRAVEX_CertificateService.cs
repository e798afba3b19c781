/*
 * Manages certificate rows through one injected EF Core context and a NavigationManager. Reads
 * come back as a composable query built from a Radzen Query or as an untracked lookup by id.
 * Create, update and delete save immediately, and create and delete restore the entity's tracking
 * state when the save throws. The two export methods do no data work: they navigate the browser to
 * an export path that names the file.
 */
using System.Linq.Dynamic.Core;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Certificate;

namespace BriviTro
{
    public class LANRAVEX_CertificateService
    {
        private readonly AOL_CertificateContext context;
        private readonly NavigationManager navigationManager;

        private AOL_CertificateContext Context
        {
            get
            {
                return this.context;
            }
        }

        public LANRAVEX_CertificateService(AOL_CertificateContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaching every tracked entry discards pending changes so later reads hit the database.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// Filter, order, skip and take are applied in that sequence. A Dynamic LINQ filter uses
        /// FilterParameters for its placeholders when they are given, and Skip 0 with Top 25 yields
        /// the first 25 sorted matches.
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

        public async Task ExportCertificatesToExcel(Query query = null, string fileName = null)
        {
            // Without a file name the path ends in excel(fileName='Export'); a given name is
            // URL-encoded into it. A Query's options are added through ToUrl, and forceLoad makes
            // this a full request.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_certificate/certificates/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_certificate/certificates/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportCertificatesToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/lanravex_certificate/certificates/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/lanravex_certificate/certificates/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task<IQueryable<Certificate>> GetCertificates(Query query = null)
        {
            var items = Context.Certificates.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each trimmed Expand entry becomes an Include before filtering and paging.
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // The query runs only when the caller enumerates it.
            return await Task.FromResult(items);
        }

        public async Task<Certificate> GetCertificateById(int id)
        {
            var items = Context.Certificates
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<Certificate> CreateCertificate(Certificate certificate)
        {
            try
            {
                Context.Certificates.Add(certificate);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching keeps the failed insert from staying Added and being resent later.
                Context.Entry(certificate).State = EntityState.Detached;
                throw;
            }

            return certificate;
        }

        public async Task<Certificate> UpdateCertificate(int id, Certificate certificate)
        {
            var itemToUpdate = Context.Certificates
                              .Where(i => i.Id == certificate.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // The tracked row loaded by certificate.Id takes the incoming values, and setting
            // Modified writes all of its columns back.
            entityToUpdate.CurrentValues.SetValues(certificate);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return certificate;
        }

        public async Task<Certificate> DeleteCertificate(int id)
        {
            var itemToDelete = Context.Certificates
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.Certificates.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Setting the entry back to Unchanged cancels the pending removal after a failed
                // save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            // The removed entity is returned as it was loaded.
            return itemToDelete;
        }
    }
}
