/*
 * Reads and writes item code master and inventory usage rows through one shared
 * AOL_InventoryContext, and starts file exports. List reads attach Include paths, then filter,
 * order and paging, to an IQueryable that runs only when the caller enumerates it, while single
 * reads use AsNoTracking. Writes add, load or remove entities in the context and call SaveChanges
 * at once; create and delete reset the entry state after a failed save so the shared context can
 * still be used. Exports either send the browser to a server export route or build an Excel
 * workbook in memory from rows the caller has already loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.AOL_Inventory;
using ClosedXML.Excel;

namespace BriviTro
{
    public class AOL_InventoryService
    {
        /// <summary>
        /// Unit of work shared by every read and write here; entities loaded by the list queries,
        /// update and delete stay tracked in it until Reset or disposal.
        /// </summary>
        private readonly AOL_InventoryContext context;
        /// <summary>
        /// Used only by the two item code master export methods, to send the browser to a server
        /// export route.
        /// </summary>
        private readonly NavigationManager navigationManager;

        private AOL_InventoryContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_InventoryService(AOL_InventoryContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry, so the next query reads rows from the database instead of
        /// cached instances, and entities held by callers are not written by later SaveChanges
        /// calls.
        /// </summary>
        public void Reset()
        {
            // The entries are copied to a list first, so changing their state does not alter the
            // sequence while it is being walked.
            Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);
        }

        /// <summary>
        /// Composes Dynamic LINQ string operators onto the caller's query through the ref
        /// parameter; nothing runs against the database here, and a null query leaves the sequence
        /// untouched.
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

                // Ordering is applied before Skip and Top, so paging walks the sorted rows.
                if (!string.IsNullOrEmpty(query.OrderBy))
                {
                    items = items.OrderBy(query.OrderBy);
                }

                // Skip comes before Take: with Skip 20 and Top 10 the result is rows 21 to 30 of
                // the filtered, sorted set.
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

        public async Task ExportItemCodeMastersToExcel(Query query = null, string fileName = null)
        {
            // forceLoad true makes the browser issue a real request, so the server route returns
            // the file. The name is URL encoded, so "Q1 stock" becomes fileName='Q1%20stock', and
            // a null or empty name becomes 'Export'. With a query, ToUrl adds its options to the
            // route.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/AOL_Inventory/itemcodemasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/AOL_Inventory/itemcodemasters/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportItemCodeMastersToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/AOL_Inventory/itemcodemasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/AOL_Inventory/itemcodemasters/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Returns a deferred query that reads rows, and tracks them in the shared context, only
        /// when the caller enumerates it.
        /// </summary>
        public async Task<IQueryable<ItemCodeMaster>> GetItemCodeMasters(Query query = null)
        {
            var items = Context.ItemCodeMasters.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Expand is a comma-separated list of navigation paths; each entry is trimmed,
                    // so "First, Second" yields the paths First and Second.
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
        /// Returns null when no row has the id; the untracked result changes nothing in the
        /// database until it is passed to an update.
        /// </summary>
        public async Task<ItemCodeMaster> GetItemCodeMasterById(int id)
        {
            var items = Context.ItemCodeMasters
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        // Next code after the highest "ITM-nnnnn" in use: ITM-00001, ITM-00002, ...
        public async Task<string> GenerateNextItemCodeAsync()
        {
            var codes = await Context.ItemCodeMasters.AsNoTracking()
                              .Where(i => i.ItemCode.StartsWith("ITM-"))
                              .Select(i => i.ItemCode)
                              .ToListAsync();

            // Substring(4) drops the prefix, and text that does not parse counts as 0. For
            // ITM-00007, ITM-00012 and ITM-ABC the numbers are 7, 12 and 0, so last is 12; with no
            // codes, DefaultIfEmpty gives 0.
            var last = codes.Select(c => int.TryParse(c.Substring(4), out var number) ? number : 0).DefaultIfEmpty(0).Max();

            // D5 pads to five digits, so 12 + 1 gives ITM-00013 and 0 + 1 gives ITM-00001; past
            // 99999 the number grows to six digits.
            return $"ITM-{last + 1:D5}";
        }

        public async Task<ItemCodeMaster> CreateItemCodeMaster(ItemCodeMaster itemcodemaster)
        {
            try
            {
                Context.ItemCodeMasters.Add(itemcodemaster);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the entity takes it out of the Added state, so the next SaveChanges on
                // this shared context does not try to insert it again; the original exception is
                // then rethrown.
                Context.Entry(itemcodemaster).State = EntityState.Detached;
                throw;
            }

            return itemcodemaster;
        }

        /// <summary>
        /// Locates the tracked row by the Id carried on the passed entity and overwrites it with
        /// that entity's values.
        /// </summary>
        public async Task<ItemCodeMaster> UpdateItemCodeMaster(int id, ItemCodeMaster itemcodemaster)
        {
            var itemToUpdate = Context.ItemCodeMasters
                              .Where(i => i.Id == itemcodemaster.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(itemcodemaster);
            // Marking the whole entry Modified makes the UPDATE write every mapped column, not
            // only the changed ones.
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return itemcodemaster;
        }

        public async Task<ItemCodeMaster> DeleteItemCodeMaster(int id)
        {
            var itemToDelete = Context.ItemCodeMasters
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ItemCodeMasters.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resetting the entry to Unchanged cancels the pending delete, so a later
                // SaveChanges does not retry it.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<InventoryUsage>> GetInventoryUsages(Query query = null)
        {
            var items = Context.InventoryUsages.AsQueryable();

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
        /// Looks the row up by UsageId and returns it untracked, or null when it is absent.
        /// </summary>
        public async Task<InventoryUsage> GetInventoryUsageByUsageId(int usageid)
        {
            var items = Context.InventoryUsages
                              .AsNoTracking()
                              .Where(i => i.UsageId == usageid);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<InventoryUsage> CreateInventoryUsage(InventoryUsage inventoryusage)
        {
            try
            {
                Context.InventoryUsages.Add(inventoryusage);
                Context.SaveChanges();
            }
            catch
            {
                // Detaches the failed insert so that the next save in this context does not replay
                // it.
                Context.Entry(inventoryusage).State = EntityState.Detached;
                throw;
            }

            return inventoryusage;
        }

        public async Task<InventoryUsage> UpdateInventoryUsage(int usageid, InventoryUsage inventoryusage)
        {
            var itemToUpdate = Context.InventoryUsages
                              .Where(i => i.UsageId == inventoryusage.UsageId)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            entityToUpdate.CurrentValues.SetValues(inventoryusage);
            entityToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return inventoryusage;
        }

        public async Task<InventoryUsage> DeleteInventoryUsage(int usageid)
        {
            var itemToDelete = Context.InventoryUsages
                              .Where(i => i.UsageId == usageid)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.InventoryUsages.Remove(itemToDelete);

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

        /// <summary>
        /// Builds the file here from rows the caller has already loaded, rather than through a
        /// server export route.
        /// </summary>
        public async Task<byte[]> ExportInventoryUsagesToExcel(List<InventoryUsage> data)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("InventoryUsages");
            // InsertTable places a table at A1, with a header row taken from the item type's
            // public properties and one row for each list item.
            worksheet.Cell(1, 1).InsertTable(data);
            worksheet.Columns().AdjustToContents();

            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            // ToArray copies the whole stream whatever its position after SaveAs, so no rewind is
            // needed.
            return stream.ToArray();
        }
    }
}
