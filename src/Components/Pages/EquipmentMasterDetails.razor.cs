/*
 * Loads equipment records from the injected service into an in-memory set, narrows that set by
 * query-string filters (lab, dashboard tile, responsible person, due type), and exposes the result
 * as the list the grid shows and the exports read. OnParametersSetAsync and Search both refill the
 * unfiltered set and then call ApplyFilter, which is the only place the shown list is rebuilt from
 * it, so filters always stack on top of whatever the last load returned. Due and completed dates
 * are pulled from seven paired date fields by two static helpers and normalized to the calendar
 * day before comparison. Handlers for add, delete and discard views reload data and then ask the
 * grid to reload; exports build Excel bytes through the service and hand them to a browser-side
 * download function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using ClosedXML.Excel;
using System.Data;

namespace BriviTro.Components.Pages
{
    [Authorize]
    public partial class EquipmentMasterDetails
    {
        [Inject]
        private IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// Last text typed into the search box; it is only used as the filter parameter when Search
        /// runs.
        /// </summary>
        protected string search = "";

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService AOL_EQUIPMENT_MASTERService { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public string dueType { get; set; }

        /// <summary>
        /// Chooses one of the dashboard filter branches in ApplyFilter; an unrecognized value
        /// leaves the set unchanged.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string? filterFromDashboard { get; set; }

        /// <summary>
        /// Used with `to` only by the dashboard "completed" branches; if either bound is null the
        /// lifted DateTime comparison yields false, so those branches then match no rows.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? from { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? to { get; set; }

        /// <summary>
        /// Compared with LabName by exact, case-sensitive equality.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string lab { get; set; }

        /// <summary>
        /// Matched against ExtraInput2, not a field with a matching name.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string responsiblePerson { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Filtered list produced by ApplyFilter (or replaced directly by ShowDiscardEquipment);
        /// the exports read this list, so they reflect whatever filters are active.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> equipmentMasters;

        /// <summary>
        /// Grid reference used to reset paging and force reloads after data changes.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> grid0;

        protected async Task Search(ChangeEventArgs args)
        {
            // Formatting through interpolation turns a null value into an empty string instead of
            // a null parameter.
            search = $"{args.Value}";

            // Paging is reset first so the narrowed result is not shown from a page number beyond
            // its end.
            await grid0.GoToPage(0);

            // The service evaluates this string filter with @0 bound to the search text, so a
            // record is kept when any listed field contains it; the result replaces allData, so
            // the dashboard and due filters in ApplyFilter still apply on top of the search.
            allData = await AOL_EQUIPMENT_MASTERService.GetEquipmentMasters(new Radzen.Query()
            {
                Filter = @"i => i.CcforProjectOrRequirementId.Contains(@0) || i.SiteName.Contains(@0) || i.LocationArea.Contains(@0) || i.LabName.Contains(@0) || i.AssetNumber.Contains(@0) || i.SerialNumber.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentNumber.Contains(@0) || i.Make.Contains(@0) || i.Model.Contains(@0) || i.Specifications.Contains(@0) || i.Priority.Contains(@0) || i.PmorCalibrationRequired.Contains(@0) || i.PmorCalibrationType.Contains(@0) || i.Frequency.Contains(@0) || i.WarrantyType.Contains(@0) || i.PurchaseOrderNumber.Contains(@0) || i.VendorName.Contains(@0) || i.VendorEmail.Contains(@0) || i.VendorPhone.Contains(@0) || i.IsActive.Contains(@0) || i.Remarks.Contains(@0) || i.FileName.Contains(@0) || i.CreatedBy.Contains(@0) || i.UpdatedBy.Contains(@0) || i.ExtraInput1.Contains(@0) || i.ExtraInput2.Contains(@0) || i.ExtraInput3.Contains(@0) || i.ExtraInput4.Contains(@0) || i.ExtraInput5.Contains(@0)",
                FilterParameters = new object[] { search },
            });
            ApplyFilter();
        }

        private IEnumerable<EquipmentMaster>? allData;

        protected override async Task OnParametersSetAsync()
        {
            // Every parameter change reloads all records with an empty query, which also drops any
            // earlier search narrowing of allData.
            allData = await AOL_EQUIPMENT_MASTERService.GetEquipmentMasters(new Radzen.Query());
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // Captured once so every branch in this call compares against the same day; the
            // helpers strip time from stored dates, so `==` here compares whole days.
            DateTime today = DateTime.Today;
            DateTime next30Days = today.AddDays(30);

            // Before the first load finishes, the grid still gets a non-null, empty sequence.
            if (allData == null)
            {
                equipmentMasters = Enumerable.Empty<EquipmentMaster>();
                return;
            }

            // From here every Where is LINQ to Objects over the loaded set, and each active filter
            // is ANDed onto the previous one.
            IEnumerable<EquipmentMaster> result = allData.AsEnumerable();
            if (!string.IsNullOrWhiteSpace(lab))
            {
                result = result.Where(x => x.LabName == lab);
            }

            // ---------------------------------
            // FILTER FROM DASHBOARD
            // ---------------------------------
            if (!string.IsNullOrEmpty(filterFromDashboard))
            {
                // A record counts as overdue when any of its seven due dates is strictly earlier
                // than today; a record with no due dates has an empty list and never matches.
                if (filterFromDashboard == "overdue")
                {
                    result = result.Where(x =>
                     
                        GetAllDueDates(x).Any(d => d < today));
                }
                else if (filterFromDashboard == "completedpm")
                {
                    // Requires both the PM type and at least one completed date inside the
                    // from..to range, inclusive at both ends.
                    result = result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true
                        && GetAllCompletedDates(x).Any(d =>
                            d >= from && d <= to));
                }
                else if (filterFromDashboard == "completedcalibration")
                {
                    result = result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true
                        && GetAllCompletedDates(x).Any(d =>
                            d >= from && d <= to));
                }

                else if (filterFromDashboard == "safetycritical")
                {
                    // Checks Priority rather than PmorCalibrationRequired, so it includes both PM
                    // and calibration items.
                    result = result.Where(x =>
                        x.Priority?.Equals("Safety Critical", StringComparison.OrdinalIgnoreCase) == true
                        && GetAllCompletedDates(x).Any(d =>
                            d >= from && d <= to));
                }
            }



            // ---------------------------------
            // RESPONSIBLE FILTER
            // ---------------------------------
            if (!string.IsNullOrWhiteSpace(responsiblePerson))
            {
                // There is no lower bound, so any due date up to 30 days ahead matches, including
                // overdue ones: with a due date 45 days ago or 30 days ahead the record is kept;
                // one due 31 days ahead is not.
                result = result.Where(x =>
                    x.ExtraInput2 == responsiblePerson &&
                    GetAllDueDates(x).Any(d => d <= next30Days)
                );
            }

            // ---------------------------------
            // DUE TYPE FILTER
            // ---------------------------------
            if (!string.IsNullOrEmpty(dueType))
            {
                // Applied after the dashboard and responsible filters, so a dueType narrows their
                // result further; an unknown value falls through to the default arm and leaves the
                // set unchanged.
                result = dueType switch
                {
                    "today" => result.Where(x =>
                        GetAllDueDates(x).Any(d => d == today)),

                    "weekly" => result.Where(x =>
                        GetAllDueDates(x).Any(d => d >= today && d <= today.AddDays(7))),

                    "nextmonth" => result.Where(x =>
                        GetAllDueDates(x).Any(d =>
                            d.Month == today.AddMonths(1).Month &&
                            d.Year == today.AddMonths(1).Year)),

                       "overdue" => result.Where(x =>
                        GetAllDueDates(x).Any(d => d < today)),

                    "pmdue" => result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllDueDates(x).Any(d => d <= today)),

                    "calibrationdue" => result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllDueDates(x).Any(d => d <= today)),


                    "completedpm" => result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d =>
                            d >= today.AddDays(-30))),

                    "completedcalibration" => result.Where(x =>
                        x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d =>
                            d >= today.AddDays(-30))),

                    "safetycriticalcompleted" => result.Where(x =>
                        x.Priority?.Equals("Safety Critical", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d =>
                            d >= today.AddDays(-30))),

                    "criticalcompleted" => result.Where(x =>
                        x.Priority?.Equals("Critical", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d =>
                            d >= today.AddDays(-30))),

                    "noncriticalcompleted" => result.Where(x =>
                        x.Priority?.Equals("Non-Critical", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d =>
                            d >= today.AddDays(-30))),

                    _ => result
                };
            }

            // Materializing fixes the result once; without it the chained Where closures would
            // rerun on each enumeration by the grid or exports.
            equipmentMasters = result.ToList();
        }

        // ===============================
        // HELPERS
        // ===============================
        internal static List<DateTime> GetAllDueDates(EquipmentMaster x)
        {
            // Due dates come from the three named frequency fields that end in "Due" and from the
            // even-numbered extra dates; nulls are dropped and times are truncated, so the list
            // holds zero to seven day values, possibly with duplicates.
            return new DateTime?[]
            {
                x.WeeklyCalibrationDue,
                x.ExtraDate2,
                x.MonthlyCalibrationDue,
                x.ExtraDate4,
                x.QuarterlyCalibrationDue,
                x.HalfYearlyCalibrationDue,
                x.YearlyCalibrationDue
            }.Where(d => d.HasValue)
             .Select(d => d!.Value.Date)
             .ToList();
        }

        /// <summary>
        /// Counterpart of GetAllDueDates, using the date-completed fields and the odd-numbered
        /// extra dates; the upcoming and last-month exports use the same pairing, labeling
        /// ExtraDate2/ExtraDate1 as "Extra 1" and ExtraDate4/ExtraDate3 as "Extra 2".
        /// </summary>
        internal static List<DateTime> GetAllCompletedDates(EquipmentMaster x)
        {
            return new DateTime?[]
            {
                x.WeeklyCalibrationDate,
                x.ExtraDate1,
                x.MonthlyCalibrationDate,
                x.ExtraDate3,
                x.QuarterlyCalibrationDate,
                x.HalfYearlyCalibrationDate,
                x.YearlyCalibrationDate
            }.Where(d => d.HasValue)
             .Select(d => d!.Value.Date)
             .ToList();
        }


        /// <summary>
        /// The awaited dialog returns only when it closes, so the reload that follows picks up any
        /// record just added.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddEquipmentMaster>("Add EquipmentMaster", null);
            // Reloads everything and reapplies the current query-string filters before the grid
            // redraws.
            await OnParametersSetAsync();
            await grid0.Reload();
        }

        protected async Task EditRow(Radzen.DataGridRowMouseEventArgs<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> args)
        {
            // Only the Id is passed, so the edit dialog is expected to fetch the record itself.
            await DialogService.OpenAsync<EditEquipmentMasterDetails>("Update Equipment Details", new Dictionary<string, object> { { "Id", args.Data.Id } }, new DialogOptions()
            {
                Width = "1080px",
                Height = "720px",
                CloseDialogOnOverlayClick = false
            });
        }


        private async Task ViewFile(int id)
        {
            // Builds an absolute URL from the app base so the browser's window.open can load it in
            // a new tab.
            string url = NavigationManager.ToAbsoluteUri($"api/upload/file/{id}").ToString();

            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }

        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster equipmentMaster)
        {


            // Passes the in-memory row object itself rather than its Id.
            await DialogService.OpenAsync<EquipmentView>("", 

                new Dictionary<string, object> {

                    { "equipmentMaster", equipmentMaster}
                }, 
                new Radzen.DialogOptions() 
                { 
                    Width = "920px",

                    Draggable = true 
                });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster equipmentMaster)
        {
            try
            {
                // Confirm returns a nullable bool, so dismissing the dialog (null) is treated like
                // "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_EQUIPMENT_MASTERService.DeleteEquipmentMaster(equipmentMaster.Id);
                    // Data is reloaded only when the service returns a result; any exception from
                    // the confirm, delete or reload ends in the generic error notification below.
                    if (deleteResult != null)
                    {
                        await OnParametersSetAsync();
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete EquipmentMaster"
                });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Exports the currently filtered list as shown; when it is empty no file is produced.
            if (args?.Value?.ToString() == "xlsx")
            {
                var data = equipmentMasters?.ToList();

                if (data == null || !data.Any())
                    return;

                var excelBytes = await AOL_EQUIPMENT_MASTERService
                    .ExportEquipmentMastersToExcel(data);

                // The browser-side "downloadFile" function receives the file name, the Excel MIME
                // type and the generated bytes.
                await JSRuntime.InvokeVoidAsync(
                    "downloadFile",
                    "EquipmentMasters.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    excelBytes);
            }
            else if (args?.Value?.ToString() == "upcomingdue")
            {
                // Window is inclusive at both ends: today through today + 30 days.
                var today = DateTime.Today;
                var next30Days = today.AddDays(30);

                // Each record expands into seven rows, one per due-date field, so a record can
                // appear several times; a record with a monthly due date in 5 days and a yearly
                // one in 40 days yields a single row.
                var upcomingData = equipmentMasters
                    .SelectMany(x => new[]
                    {
                        new
                        {
                            Equipment = x,
                            Frequency = "Weekly",
                            DueDate = x.WeeklyCalibrationDue
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Monthly",
                            DueDate = x.MonthlyCalibrationDue
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Quarterly",
                            DueDate = x.QuarterlyCalibrationDue
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Half Yearly",
                            DueDate = x.HalfYearlyCalibrationDue
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Yearly",
                            DueDate = x.YearlyCalibrationDue
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Extra 1",
                            DueDate = x.ExtraDate2
                        },
                        new
                        {
                            Equipment = x,
                            Frequency = "Extra 2",
                            DueDate = x.ExtraDate4
                        }
                    })
                    .Where(x =>
                        x.DueDate != null &&
                        x.DueDate.Value.Date >= today &&
                        x.DueDate.Value.Date <= next30Days)
                    .Select(x => new UpcomingDueExport
                    {
                        LocationArea = x.Equipment.LocationArea,
                        LabName = x.Equipment.LabName,
                        AssetNumber = x.Equipment.AssetNumber,
                        SerialNumber = x.Equipment.SerialNumber,
                        EquipmentName = x.Equipment.EquipmentName,
                        EquipmentID = x.Equipment.EquipmentNumber,
                        Make = x.Equipment.Make,
                        Model = x.Equipment.Model,
                        Priority = x.Equipment.Priority,
                        Frequency = x.Frequency,
                        DueDate = x.DueDate.Value
                    })
                    .OrderBy(x => x.DueDate)
                    .ToList();

                // No emptiness check here, so an empty list is still handed to the service and
                // downloaded.
                var excelBytes = await AOL_EQUIPMENT_MASTERService
                    .ExportUpcomingDueToExcel(upcomingData);

                await JSRuntime.InvokeVoidAsync(
                    "downloadFile",
                    $"UpcomingDue_{DateTime.Now:yyyyMMdd}.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    excelBytes);
            }
            else if (args?.Value?.ToString() == "lastmonthcompleted")
            {
                var today = DateTime.Today;
                // Taking the first of the current month and stepping back one month also handles
                // January, which yields December of the previous year.
                var firstDayOfLastMonth = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                // One month after the first of last month, minus a day, gives that month's last
                // day, so the window is a full month of 28 to 31 days; when today falls in March
                // it runs from the first to the last day of February.
                var lastDayOfLastMonth = firstDayOfLastMonth.AddMonths(1).AddDays(-1);

                // Expands each record into seven completed-date rows, keeps those inside last
                // month and lists the most recent first.
                var upcomingData = equipmentMasters
                    .SelectMany(x => new[]
                    {
                        new { Equipment = x, Frequency = "Weekly", CompletedDate = x.WeeklyCalibrationDate },
                        new { Equipment = x, Frequency = "Monthly", CompletedDate = x.MonthlyCalibrationDate },
                        new { Equipment = x, Frequency = "Quarterly", CompletedDate = x.QuarterlyCalibrationDate },
                        new { Equipment = x, Frequency = "Half Yearly", CompletedDate = x.HalfYearlyCalibrationDate },
                        new { Equipment = x, Frequency = "Yearly", CompletedDate = x.YearlyCalibrationDate },
                        new { Equipment = x, Frequency = "Extra 1", CompletedDate = x.ExtraDate1 },
                        new { Equipment = x, Frequency = "Extra 2", CompletedDate = x.ExtraDate3 }
                    })
                    .Where(x =>
                        x.CompletedDate != null &&
                        x.CompletedDate.Value.Date >= firstDayOfLastMonth &&
                        x.CompletedDate.Value.Date <= lastDayOfLastMonth)
                    .Select(x => new UpcomingDueExport
                    {
                        LocationArea = x.Equipment.LocationArea,
                        LabName = x.Equipment.LabName,
                        AssetNumber = x.Equipment.AssetNumber,
                        SerialNumber = x.Equipment.SerialNumber,
                        EquipmentName = x.Equipment.EquipmentName,
                        EquipmentID = x.Equipment.EquipmentNumber,
                        Make = x.Equipment.Make,
                        Model = x.Equipment.Model,
                        Priority = x.Equipment.Priority,
                        Frequency = x.Frequency,
                        DueDate = x.CompletedDate.Value // mapping completed date to DueDate property for report
                    })
                    .OrderByDescending(x => x.DueDate)
                    .ToList();

                var excelBytes = await AOL_EQUIPMENT_MASTERService
                    .ExportLastMonthCompletedToExcel(upcomingData);

                await JSRuntime.InvokeVoidAsync(
                    "downloadFile",
                    $"LastMonthCompleted_{DateTime.Now:yyyyMMdd}.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    excelBytes);
            }
        }

        private async Task OpenQrDialog(string EquipmentNumber)
        {
            // Only the equipment number is handed to the dialog; clicking the overlay closes it.
            await DialogService.OpenAsync<QrCodeDialog>(
                "Equipment QR Code",
                new Dictionary<string, object>
                {
            { "EquipmentNumber", EquipmentNumber }
                },
                new DialogOptions
                {
                    Width = "360px",
                    Height = "460px",
                    CloseDialogOnOverlayClick = true
                });
        }

        private async Task DownloadQr(string value)
        {
            // Delegates to the browser function "downloadQrSvg", passing the given value.
            await JSRuntime.InvokeVoidAsync("downloadQrSvg", value);
        }

        private async Task ShowDiscardEquipment()
        {
            // Bypasses allData and ApplyFilter, replacing the shown list with server rows whose
            // IsActive equals "Discard"; the next Search or parameter change rebuilds the list
            // through ApplyFilter and replaces this view.
            equipmentMasters = await AOL_EQUIPMENT_MASTERService.GetEquipmentMasters(new Query()
            {
                Filter = "i => i.IsActive == @0",
                FilterParameters = new object[] { "Discard" },
            });

             await grid0.Reload();
        }
    }
}
