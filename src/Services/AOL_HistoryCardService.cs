/*
 * Reads and writes equipment history card rows through one scoped AOL_HistoryCardContext, and
 * turns a set of cards into an Excel workbook. Lists come back as unexecuted queries shaped by an
 * optional Radzen Query, and single reads are not tracked. Create, update and delete each save at
 * once. TrackEquipmentHistoryAsync builds a new card from an equipment number, an activity type
 * and a user name, then passes it through CreateEquipmentHistoryCard. The export works on whatever
 * collection the caller supplies, reading the card's public properties by reflection.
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
using BriviTro.Models.AOL_HistoryCard;
using ClosedXML.Excel;

namespace BriviTro
{
    public class AOL_HistoryCardService
    {
        private readonly AOL_HistoryCardContext context;
        private readonly NavigationManager navigationManager;

        private AOL_HistoryCardContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_HistoryCardService(AOL_HistoryCardContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entry. After this, no pending change is written by a later
        /// SaveChanges, and tracking queries build new instances from the database.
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

        /// <summary>
        /// Each comma-separated Expand path is trimmed and included before filtering. The query is
        /// not run here; it runs when enumerated, against this service's context.
        /// </summary>
        public async Task<IQueryable<EquipmentHistoryCard>> GetEquipmentHistoryCards(Query query = null)
        {
            var items = Context.EquipmentHistoryCards.AsQueryable();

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

        /// <summary>
        /// The returned card is not tracked, so edits to it reach the database only through
        /// UpdateEquipmentHistoryCard. The result is null when the id is absent.
        /// </summary>
        public async Task<EquipmentHistoryCard> GetEquipmentHistoryCardById(int id)
        {
            var itemToReturn = Context.EquipmentHistoryCards
                              .AsNoTracking()
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<EquipmentHistoryCard> CreateEquipmentHistoryCard(EquipmentHistoryCard equipmenthistorycard)
        {
            try
            {
                Context.EquipmentHistoryCards.Add(equipmenthistorycard);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching the failed entity stops the next SaveChanges on this context from
                // attempting the same insert.
                Context.Entry(equipmenthistorycard).State = EntityState.Detached;
                throw;
            }

            return equipmenthistorycard;
        }

        // One history card row per PM/calibration update of an equipment (EditEquipmentMaster).
        public async Task TrackEquipmentHistoryAsync(string equipmentNumber, string pmOrCalibrationRequired, string userName)
        {
            // ActivityDate is the server's local time. A save error from the create propagates to
            // the caller.
            await CreateEquipmentHistoryCard(new EquipmentHistoryCard
            {
                EquipmentId = equipmentNumber,
                ActivityType = pmOrCalibrationRequired,
                CreatedBy = userName,
                ActivityDate = DateTime.Now
            });
        }

        public async Task<EquipmentHistoryCard> UpdateEquipmentHistoryCard(int id, EquipmentHistoryCard equipmenthistorycard)
        {
            var itemToUpdate = Context.EquipmentHistoryCards
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
                // Thrown when the id no longer exists, for example after the row was deleted
                // elsewhere.
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // SetValues copies the properties matched by name onto the tracked row, and the
            // Modified state then writes every column. The method returns the argument as passed.
            entityToUpdate.CurrentValues.SetValues(equipmenthistorycard);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return equipmenthistorycard;
        }

        public async Task<EquipmentHistoryCard> DeleteEquipmentHistoryCard(int id)
        {
            var itemToDelete = Context.EquipmentHistoryCards
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.EquipmentHistoryCards.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Resetting to Unchanged keeps the row tracked but stops a later SaveChanges from
                // retrying the delete.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<byte[]> ExportEquipmentHistoryCardsToExcel(IEnumerable<EquipmentHistoryCard> data)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("EquipmentHistoryCards");
            // Columns follow the property order that reflection returns. Row 1 holds the bold
            // property names, and each item fills one row from row 2, so three cards end at row 4.
            var properties = typeof(EquipmentHistoryCard).GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                worksheet.Cell(1, i + 1).Value = properties[i].Name;
                worksheet.Cell(1, i + 1).Style.Font.Bold = true;
            }

            int row = 2;
            foreach (var item in data)
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    // Values are written as their ToString text, so numbers and dates become
                    // strings formatted by the server's current culture.
                    worksheet.Cell(row, i + 1).Value = properties[i].GetValue(item)?.ToString();
                }
                row++;
            }

            // Widths are fitted after all rows are written, so they cover both data and headers.
            worksheet.Columns().AdjustToContents();

            using var stream = new MemoryStream();
            // The workbook is saved into memory and returned as bytes; no file is written.
            workbook.SaveAs(stream);
            return stream.ToArray();
        }
    }
}
