/*
 * Gives Entity Framework Core access to six checklist and log sets through one context. Each set
 * gets a query method, an untracked lookup by id, and create, update and delete methods that save
 * at once. The six sets share one change tracker and one ApplyQuery pipeline. Each set also has a
 * PDF export that maps its rows to strings in a fixed column order and hands them to ExportToPDF.
 * ExportToPDF draws a landscape A3 table with a title, a logo and a header row, adding pages as
 * rows fill the space.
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
using BriviTro.Models.LANRAVEX_Checklist;

namespace BriviTro
{
    public class LANRAVEX_ChecklistService
    {
        /// <summary>
        /// Shared by every method; tracked entities from updates and deletes on any of the six sets
        /// stay attached until Reset.
        /// </summary>
        private readonly LANRAVEX_ChecklistContext context;
        private readonly NavigationManager navigationManager;

        private LANRAVEX_ChecklistContext Context
        {
            get
            {
                return this.context;
            }
        }

        public LANRAVEX_ChecklistService(LANRAVEX_ChecklistContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        public void Reset()
        {
            // Detaches every tracked entry from a snapshot list so later queries reload from the
            // database. This is useful after a failed save leaves tracked state behind.
            Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);
        }

        /// <summary>
        /// Mutates the caller's variable through ref. Steps run filter, order, skip, take; for
        /// example, Skip 40 and Top 20 return rows 41 to 60 of the filtered, sorted set.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    if (query.FilterParameters != null)
                    {
                        // A dynamic LINQ filter string; FilterParameters fill its positional @0,
                        // @1 placeholders.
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

                // Skip comes before Take so that Top counts rows after the skipped ones.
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

        /// <summary>
        /// Builds the query but does not run it; the database is hit when the caller enumerates.
        /// With a null query, every row of the set is returned.
        /// </summary>
        public async Task<IQueryable<DailyChecklistDetector>> GetDailyChecklistDetectors(Query query = null)
        {
            var items = Context.DailyChecklistDetectors.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    // Each comma-separated path is trimmed and included separately, so spaces
                    // after commas are allowed.
                    foreach (var exp in query.Expand.Split(','))
                    {
                        items = items.Include(exp.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // Task.FromResult wraps a value that is already built, so awaiting this completes
            // immediately.
            return await Task.FromResult(items);
        }

        public async Task<DailyChecklistDetector> GetDailyChecklistDetectorById(int id)
        {
            // Untracked read that returns null on a miss, so callers must check before using the
            // result.
            var itemToReturn = Context.DailyChecklistDetectors.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<DailyChecklistDetector> CreateDailyChecklistDetector(DailyChecklistDetector dailychecklistdetector)
        {
            try
            {
                Context.DailyChecklistDetectors.Add(dailychecklistdetector);
                Context.SaveChanges();
            }
            catch
            {
                // If the insert fails, the new entity is detached so it does not stay in the Added
                // state and get inserted by an unrelated later save.
                Context.Entry(dailychecklistdetector).State = EntityState.Detached;
                throw;
            }

            return dailychecklistdetector;
        }

        public async Task<DailyChecklistDetector> UpdateDailyChecklistDetector(int id, DailyChecklistDetector dailychecklistdetector)
        {
            // Matches on the Id carried by the incoming entity and throws if that row was deleted
            // meanwhile.
            var itemToUpdate = Context.DailyChecklistDetectors.Where(i => i.Id == dailychecklistdetector.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Copies the incoming values onto the tracked row. Setting Modified then marks every
            // column for the UPDATE, not just the changed ones.
            entityToUpdate.CurrentValues.SetValues(dailychecklistdetector);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return dailychecklistdetector;
        }

        public async Task<DailyChecklistDetector> DeleteDailyChecklistDetector(int id)
        {
            // The row must be loaded and tracked before Remove can mark it Deleted.
            var itemToDelete = Context.DailyChecklistDetectors.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.DailyChecklistDetectors.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Returning the entity to Unchanged undoes the pending delete, so the next
                // SaveChanges does not try it again.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<DailyChecklistRefrigeratorFreezerIncubator>> GetDailyChecklistRefrigeratorFreezerIncubators(Query query = null)
        {
            // Same query pattern as the detector set, applied to the refrigerator, freezer and
            // incubator rows.
            var items = Context.DailyChecklistRefrigeratorFreezerIncubators.AsQueryable();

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

        public async Task<DailyChecklistRefrigeratorFreezerIncubator> GetDailyChecklistRefrigeratorFreezerIncubatorById(int id)
        {
            var itemToReturn = Context.DailyChecklistRefrigeratorFreezerIncubators.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<DailyChecklistRefrigeratorFreezerIncubator> CreateDailyChecklistRefrigeratorFreezerIncubator(DailyChecklistRefrigeratorFreezerIncubator dailychecklistrefrigeratorfreezerincubator)
        {
            try
            {
                Context.DailyChecklistRefrigeratorFreezerIncubators.Add(dailychecklistrefrigeratorfreezerincubator);
                Context.SaveChanges();
            }
            catch
            {
                // Detach on failure so the pending insert is dropped from the shared tracker.
                Context.Entry(dailychecklistrefrigeratorfreezerincubator).State = EntityState.Detached;
                throw;
            }

            return dailychecklistrefrigeratorfreezerincubator;
        }

        public async Task<DailyChecklistRefrigeratorFreezerIncubator> UpdateDailyChecklistRefrigeratorFreezerIncubator(int id, DailyChecklistRefrigeratorFreezerIncubator dailychecklistrefrigeratorfreezerincubator)
        {
            var itemToUpdate = Context.DailyChecklistRefrigeratorFreezerIncubators.Where(i => i.Id == dailychecklistrefrigeratorfreezerincubator.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Same copy-then-mark-Modified update as the other sets.
            entityToUpdate.CurrentValues.SetValues(dailychecklistrefrigeratorfreezerincubator);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return dailychecklistrefrigeratorfreezerincubator;
        }

        public async Task<DailyChecklistRefrigeratorFreezerIncubator> DeleteDailyChecklistRefrigeratorFreezerIncubator(int id)
        {
            var itemToDelete = Context.DailyChecklistRefrigeratorFreezerIncubators.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.DailyChecklistRefrigeratorFreezerIncubators.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Cancels the pending delete after a failed save.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<DieselTankMonitoring>> GetDieselTankMonitorings(Query query = null)
        {
            // Same query pattern for the diesel tank rows.
            var items = Context.DieselTankMonitorings.AsQueryable();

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

        public async Task<DieselTankMonitoring> GetDieselTankMonitoringById(int id)
        {
            var itemToReturn = Context.DieselTankMonitorings.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<DieselTankMonitoring> CreateDieselTankMonitoring(DieselTankMonitoring dieseltankmonitoring)
        {
            try
            {
                Context.DieselTankMonitorings.Add(dieseltankmonitoring);
                Context.SaveChanges();
            }
            catch
            {
                // Detach on failure so the pending insert is dropped.
                Context.Entry(dieseltankmonitoring).State = EntityState.Detached;
                throw;
            }

            return dieseltankmonitoring;
        }

        public async Task<DieselTankMonitoring> UpdateDieselTankMonitoring(int id, DieselTankMonitoring dieseltankmonitoring)
        {
            var itemToUpdate = Context.DieselTankMonitorings.Where(i => i.Id == dieseltankmonitoring.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Whole-row update of the tracked diesel tank entity.
            entityToUpdate.CurrentValues.SetValues(dieseltankmonitoring);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return dieseltankmonitoring;
        }

        public async Task<DieselTankMonitoring> DeleteDieselTankMonitoring(int id)
        {
            var itemToDelete = Context.DieselTankMonitorings.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.DieselTankMonitorings.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restores Unchanged so the failed delete is not retried.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<FeederDailyChecklist>> GetFeederDailyChecklists(Query query = null)
        {
            // Same query pattern for the feeder rows.
            var items = Context.FeederDailyChecklists.AsQueryable();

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

        public async Task<FeederDailyChecklist> GetFeederDailyChecklistById(int id)
        {
            var itemToReturn = Context.FeederDailyChecklists.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<FeederDailyChecklist> CreateFeederDailyChecklist(FeederDailyChecklist feederdailychecklist)
        {
            try
            {
                Context.FeederDailyChecklists.Add(feederdailychecklist);
                Context.SaveChanges();
            }
            catch
            {
                // Detach on failure so the pending insert is dropped.
                Context.Entry(feederdailychecklist).State = EntityState.Detached;
                throw;
            }

            return feederdailychecklist;
        }

        public async Task<FeederDailyChecklist> UpdateFeederDailyChecklist(int id, FeederDailyChecklist feederdailychecklist)
        {
            var itemToUpdate = Context.FeederDailyChecklists.Where(i => i.Id == feederdailychecklist.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Whole-row update of the tracked feeder entity.
            entityToUpdate.CurrentValues.SetValues(feederdailychecklist);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return feederdailychecklist;
        }

        public async Task<FeederDailyChecklist> DeleteFeederDailyChecklist(int id)
        {
            var itemToDelete = Context.FeederDailyChecklists.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.FeederDailyChecklists.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restores Unchanged so the failed delete is not retried.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<RoomMonitoringLog>> GetRoomMonitoringLogs(Query query = null)
        {
            // Same query pattern for the room monitoring rows.
            var items = Context.RoomMonitoringLogs.AsQueryable();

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

        public async Task<RoomMonitoringLog> GetRoomMonitoringLogById(int id)
        {
            var itemToReturn = Context.RoomMonitoringLogs.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<RoomMonitoringLog> CreateRoomMonitoringLog(RoomMonitoringLog roommonitoringlog)
        {
            try
            {
                Context.RoomMonitoringLogs.Add(roommonitoringlog);
                Context.SaveChanges();
            }
            catch
            {
                // Detach on failure so the pending insert is dropped.
                Context.Entry(roommonitoringlog).State = EntityState.Detached;
                throw;
            }

            return roommonitoringlog;
        }

        public async Task<RoomMonitoringLog> UpdateRoomMonitoringLog(int id, RoomMonitoringLog roommonitoringlog)
        {
            var itemToUpdate = Context.RoomMonitoringLogs.Where(i => i.Id == roommonitoringlog.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Whole-row update of the tracked room log entity.
            entityToUpdate.CurrentValues.SetValues(roommonitoringlog);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return roommonitoringlog;
        }

        public async Task<RoomMonitoringLog> DeleteRoomMonitoringLog(int id)
        {
            var itemToDelete = Context.RoomMonitoringLogs.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.RoomMonitoringLogs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restores Unchanged so the failed delete is not retried.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        public async Task<IQueryable<StaticSwitchChecklist>> GetStaticSwitchChecklists(Query query = null)
        {
            // Same query pattern for the static switch rows.
            var items = Context.StaticSwitchChecklists.AsQueryable();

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

        public async Task<StaticSwitchChecklist> GetStaticSwitchChecklistById(int id)
        {
            var itemToReturn = Context.StaticSwitchChecklists.AsNoTracking().Where(i => i.Id == id).FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        public async Task<StaticSwitchChecklist> CreateStaticSwitchChecklist(StaticSwitchChecklist staticswitchchecklist)
        {
            try
            {
                Context.StaticSwitchChecklists.Add(staticswitchchecklist);
                Context.SaveChanges();
            }
            catch
            {
                // Detach on failure so the pending insert is dropped.
                Context.Entry(staticswitchchecklist).State = EntityState.Detached;
                throw;
            }

            return staticswitchchecklist;
        }

        public async Task<StaticSwitchChecklist> UpdateStaticSwitchChecklist(int id, StaticSwitchChecklist staticswitchchecklist)
        {
            var itemToUpdate = Context.StaticSwitchChecklists.Where(i => i.Id == staticswitchchecklist.Id).FirstOrDefault();

            if (itemToUpdate == null)
            {
                throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // Whole-row update of the tracked static switch entity.
            entityToUpdate.CurrentValues.SetValues(staticswitchchecklist);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return staticswitchchecklist;
        }

        public async Task<StaticSwitchChecklist> DeleteStaticSwitchChecklist(int id)
        {
            var itemToDelete = Context.StaticSwitchChecklists.Where(i => i.Id == id).FirstOrDefault();

            if (itemToDelete == null)
            {
                throw new Exception("Item no longer available");
            }

            Context.StaticSwitchChecklists.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Restores Unchanged so the failed delete is not retried.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        /// <summary>
        /// Formats day and month as two digits, then the year, then a 24-hour time. A null value
        /// yields null, which ExportToPDF draws as an empty cell.
        /// </summary>
        private static string Date(DateTime? value) => value.HasValue ? value.Value.ToString("dd-MM-yyyy HH:mm") : null;

        /// <summary>
        /// Twelve headers, twelve width fractions summing to 1.00, and twelve values per row. Cells
        /// are matched to headers by position only, so "Working Status" and "Reading" are filled
        /// from the O2 fields.
        /// </summary>
        public byte[] ExportDailyChecklistDetectorsToPDF(IEnumerable<DailyChecklistDetector> data)
        {
            return ExportToPDF("LANRAVEX - GAS DETECTOR DAILY CHECKLIST REPORT",
                new[] { "Date", "Detector Type", "Id Number", "Location", "Working Status", "Reading", "Remark", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Status" },
                new[] { 0.08, 0.08, 0.08, 0.1, 0.09, 0.06, 0.1, 0.09, 0.08, 0.09, 0.08, 0.07 },
                data.Select(item => new[] { Date(item.ChecklistDate), item.DetectorType, item.IdNumber, item.Location, item.O2WorkingStatus, item.O2Reading?.ToString(), item.Remark,
                    item.DoneByName, Date(item.DoneByTimestamp), item.ReviewedByName, Date(item.ReviewedByTimestamp), item.Status }));
        }

        /// <summary>
        /// Twelve columns whose fractions total 1.00. Null numeric readings become null and print
        /// as blank cells.
        /// </summary>
        public byte[] ExportDailyChecklistRefrigeratorFreezerIncubatorsToPDF(IEnumerable<DailyChecklistRefrigeratorFreezerIncubator> data)
        {
            return ExportToPDF("LANRAVEX - REFRIGERATOR / FREEZER / INCUBATOR DAILY CHECKLIST REPORT",
                new[] { "Date", "Equipment Name", "Equipment Id", "Condition", "Room Temp", "Temp Reading", "CO2 Reading", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" },
                new[] { 0.08, 0.1, 0.1, 0.07, 0.07, 0.07, 0.07, 0.1, 0.08, 0.1, 0.08, 0.08 },
                data.Select(item => new[] { Date(item.ChecklistDate), item.EquipmentName, item.EquipmentId, item.EquipmentCondition, item.RoomTemperature?.ToString(), item.TempReading?.ToString(), item.Co2Reading?.ToString(),
                    item.DoneByName, Date(item.DoneByTimestamp), item.ReviewedByName, Date(item.ReviewedByTimestamp), item.Remark }));
        }

        /// <summary>
        /// Twelve headers and twelve values, matched purely by position. Reordering either array
        /// shifts every later column.
        /// </summary>
        public byte[] ExportDieselTankMonitoringsToPDF(IEnumerable<DieselTankMonitoring> data)
        {
            return ExportToPDF("LANRAVEX - DIESEL TANK LEVEL MONITORING REPORT",
                new[] { "Date", "Tank Id", "Tank Capacity", "DG Capacity", "Tank Level", "Within Limit", "Leaks Identified", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Status" },
                new[] { 0.08, 0.1, 0.07, 0.09, 0.07, 0.07, 0.07, 0.1, 0.08, 0.1, 0.08, 0.09 },
                data.Select(item => new[] { Date(item.LogDate), item.TankId, item.TankCapacity.ToString(), item.AbnormalityIdentified, item.TankLevel.ToString(), item.TankLevelWithinLimit, item.LeaksIdentified,
                    item.DoneBy, Date(item.DoneDateTime), item.ReviewedBy, Date(item.ReviewedDateTime), item.Remark }));
        }

        /// <summary>
        /// Ten columns whose fractions total 1.00; wider panel-name and remark columns take the
        /// space freed by having fewer columns.
        /// </summary>
        public byte[] ExportFeederDailyChecklistsToPDF(IEnumerable<FeederDailyChecklist> data)
        {
            return ExportToPDF("LANRAVEX - ENERGY CONSUMPTION READING REPORT",
                new[] { "Date", "Panel Name", "Opening Reading", "Closing Reading", "Total Units", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" },
                new[] { 0.09, 0.15, 0.09, 0.09, 0.08, 0.11, 0.09, 0.11, 0.09, 0.1 },
                data.Select(item => new[] { Date(item.ChecklistDate), item.PanelName, item.OpeningReading?.ToString(), item.ClosingReading?.ToString(), item.TotalUnits?.ToString(),
                    item.DoneBy, Date(item.DoneDateTime), item.ReviewedBy, Date(item.ReviewedDateTime), item.Remark }));
        }

        /// <summary>
        /// Twelve columns whose fractions total 1.00. Each cell prints the value at the same index
        /// in the row array, whatever the header says.
        /// </summary>
        public byte[] ExportRoomMonitoringLogsToPDF(IEnumerable<RoomMonitoringLog> data)
        {
            return ExportToPDF("LANRAVEX - ROOM MONITORING LOG REPORT",
                new[] { "Date", "Room", "Room Name", "Room Temp", "Compressed Air Pressure", "Nitrogen Pressure", "UHP.N2", "Done By", "Done Date & Time", "Reviewed By", "Reviewed Date & Time", "Status" },
                new[] { 0.08, 0.12, 0.08, 0.06, 0.08, 0.08, 0.07, 0.1, 0.08, 0.1, 0.08, 0.07 },
                data.Select(item => new[] { Date(item.LogDate), item.ReadingType, item.RoomName, item.RoomTemp?.ToString(), item.CompressedAirPressure?.ToString(), item.NitrogenPressure?.ToString(), item.Status,
                    item.DoneBy, Date(item.DoneDate), item.ReviewedBy, Date(item.ReviewedDate), item.Remarks }));
        }

        /// <summary>
        /// Eleven columns whose fractions total 1.00, with Location given the widest share at 0.14.
        /// </summary>
        public byte[] ExportStaticSwitchChecklistsToPDF(IEnumerable<StaticSwitchChecklist> data)
        {
            return ExportToPDF("LANRAVEX - STATIC SWITCH CHECKLIST REPORT",
                new[] { "Date", "Equipment Name", "Location", "Input 1 Status", "Input 2 Status", "Output Source", "Technician", "Technician Date & Time", "Reviewed By", "Reviewed Date & Time", "Remark" },
                new[] { 0.08, 0.11, 0.14, 0.07, 0.07, 0.07, 0.1, 0.08, 0.1, 0.08, 0.1 },
                data.Select(item => new[] { Date(item.ChecklistDate), item.EquipmentName, item.Location, item.Input1Status, item.Input2Status, item.OutputSource,
                    item.TechnicianName, Date(item.TechnicianDateTime), item.ReviewedName, Date(item.ReviewedDateTime), item.Remark }));
        }

        /// <summary>
        /// headers and widths must be the same length, and no row may be longer than widths, or
        /// indexing colWidths throws. An empty rows sequence gives a one-page PDF with only the
        /// title, logo and header row.
        /// </summary>
        private byte[] ExportToPDF(string title, string[] headers, double[] widths, IEnumerable<string[]> rows)
        {
            var document = new PdfSharpCore.Pdf.PdfDocument();

            PdfSharpCore.Pdf.PdfPage page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
            var titlefont = new PdfSharpCore.Drawing.XFont("Arial", 12, PdfSharpCore.Drawing.XFontStyle.Bold);
            var headerFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Bold);
            var dataFont = new PdfSharpCore.Drawing.XFont("Arial", 8, PdfSharpCore.Drawing.XFontStyle.Regular);
            var pen = new PdfSharpCore.Drawing.XPen(PdfSharpCore.Drawing.XColors.Gray, 0.1);

            int margin = 20;
            int startY = 100;
            int rowHeight = 30;

            // Margins are subtracted on both sides, so the table spans the page minus 40 points.
            // For example, a usable width of 1000 points makes a 0.08 column 80 points wide.
            double pageWidth = page.Width - 2 * margin; // Get usable width
            var colWidths = widths.Select(w => pageWidth * w).ToArray();

            double startX = margin;

            // Draw Logo
            var logoPath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images/lanravex.png");
            var logo = PdfSharpCore.Drawing.XImage.FromFile(logoPath);
            double logoWidth = 120;
            double logoHeight = 40;
            // Places the 120×40 image 30 points from the top and 150 points in from the right
            // edge.
            gfx.DrawImage(logo, (page.Width - logoWidth - 30), 30, logoWidth, logoHeight);

            // Title
            gfx.DrawString(title, titlefont, PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(0, 40, page.Width, page.Height), PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Draw Headers
            double x = startX, y = startY;
            // Header cells begin at y=100, leaving room above for the title and logo. Each cell's
            // x is the running sum of the widths before it.
            for (int i = 0; i < headers.Length; i++)
            {
                gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                gfx.DrawString(headers[i], headerFont, PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(x, y, colWidths[i], rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                x += colWidths[i];
            }
            y += rowHeight;

            foreach (var values in rows)
            {
                x = startX;
                for (int i = 0; i < values.Length; i++)
                {
                    gfx.DrawRectangle(pen, x, y, colWidths[i], rowHeight);
                    // Null cells print as empty. The text box is inset 5 points on each side and
                    // shifted 7 down, so centred text sits slightly below the cell's middle.
                    gfx.DrawString(values[i] ?? "", dataFont, PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(x + 5, y + 7, colWidths[i] - 10, rowHeight), PdfSharpCore.Drawing.XStringFormats.Center);
                    x += colWidths[i];
                }
                y += rowHeight;

                // The check runs after each row is drawn. Since a row starts only when y ≤
                // height−80, its bottom edge is at most height−50. A new page restarts rows at
                // y=100 without redrawing the title, logo or header row.
                if (y > page.Height - 80)
                {
                    page = document.AddPage();
                    page.Size = PdfSharpCore.PageSize.A3;
                    page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                    gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);
                    y = startY;
                }
            }

            using (var stream = new MemoryStream())
            {
                // Passing false keeps the stream open so ToArray can still read the saved PDF.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }
    }
}
