/*
 * Renders a page that lists equipment master records in a Radzen data grid, with filters taken
 * from the query string, a free-text search box and several Excel exports. Whenever parameters are
 * set, the full record list is loaded from the equipment service into allData. ApplyFilter then
 * narrows allData into equipmentMasters, which the grid displays and the export handlers read.
 * Typing in the search box re-runs ApplyFilter and then narrows by text. The UI is built by hand
 * in BuildRenderTree and its helpers, and the grid reference grid0 is captured during rendering,
 * so it exists only after the first render.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Microsoft.AspNetCore.Authorization; 
using Microsoft.EntityFrameworkCore;
using Radzen.Blazor;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.JSInterop;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The router requires an authenticated user before this page renders.
    /// </summary>
    [Authorize]

    [Route("/equipment-masters")]
    public class EquipmentMasters : ComponentBase
    {
        [Inject]
        protected SecurityService Security { get; set; }

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Current search text, where empty means no text filter; Search lowercases it before
        /// matching.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Handles every oninput event from the search box. It returns to the first page and
        /// rebuilds equipmentMasters from allData through ApplyFilter, so the previous text filter
        /// is dropped. When text is present, it then keeps records where any of ten string fields
        /// contains the text, ignoring case. Null fields never match. Example: typing abc keeps a
        /// record whose Make is ABC Corp, even if every other field is null.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = args.Value?.ToString() ?? "";
            // The grid goes back to its first page before the list is replaced, so a narrower
            // result is shown from its start.
            await grid0.GoToPage(0);


            // Apply current Due filters + search together
            ApplyFilter();

            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                // The grid's data source is replaced with the narrowed list, and the grid shows it
                // on the re-render that follows the event handler.
                equipmentMasters = equipmentMasters.Where(i =>
                    (i.CcforProjectOrRequirementId != null && i.CcforProjectOrRequirementId.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                     (i.SiteName != null && i.SiteName.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                     (i.LocationArea != null && i.LocationArea.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.LabName != null && i.LabName.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.AssetNumber != null && i.AssetNumber.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.SerialNumber != null && i.SerialNumber.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.EquipmentName != null && i.EquipmentName.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.EquipmentNumber != null && i.EquipmentNumber.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.Make != null && i.Make.Contains(search, StringComparison.OrdinalIgnoreCase)) ||
                    (i.Model != null && i.Model.Contains(search, StringComparison.OrdinalIgnoreCase)) ).ToList();
            }
        }

        /// <summary>
        /// Records the grid shows and the exports read. ApplyFilter and Search replace this list as
        /// a whole; nothing edits it in place.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> equipmentMasters;

        /// <summary>
        /// Grid instance assigned by the reference capture in BuildGrid. It stays null until the
        /// first render completes, and the handlers that call GoToPage or Reload use it.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> grid0;
        /// <summary>
        /// New filter parameter
        /// </summary>

        [Parameter]
        [SupplyParameterFromQuery]
        public string dueType { get; set; }



        /// <summary>
        /// Read from the query string. ApplyFilter recognises completedpm, completedcalibration,
        /// safetycritical and overdue; any other non-empty value adds no dashboard filter. The
        /// dueType parameter above works the same way for its own set of values.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filterFromDashboard { get; set; }

        /// <summary>
        /// Start of the inclusive completion window for the three completed dashboard filters. If
        /// from or to is missing, the lifted DateTime? comparison is false, so no record passes
        /// those filters.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? from { get; set; }

        /// <summary>
        /// End of that window. Completion dates are cut to midnight before being compared, so a to
        /// value that carries a time of day still includes its own day.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? to { get; set; }



        /// <summary>
        /// When set, only records whose LabName equals this exactly, with case counting, are kept.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string lab { get; set; }

        /// <summary>
        /// Compared exactly against ExtraInput2; ApplyFilter also adds a limit of 30 days on due
        /// dates for this filter.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string responsiblePerson { get; set; }




        /// <summary>
        /// Unfiltered records from the last load. ApplyFilter always starts from this list, so
        /// filters never pile up across calls.
        /// </summary>
        private IEnumerable<EquipmentMaster> allData;

        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService LANRAVEX_EQUIPMENT_MASTERService { get; set; }

        /// <summary>
        /// Runs on first load and whenever a query parameter changes; AddButtonClick and
        /// GridDeleteButtonClick also call it to refresh. Each call fetches every record again
        /// through the service with an empty Query and rebuilds equipmentMasters. The search box
        /// text is applied only in Search, not here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            allData = await LANRAVEX_EQUIPMENT_MASTERService.GetEquipmentMasters(new Query());
            ApplyFilter();
        }


        /// <summary>
        /// Builds equipmentMasters from allData by chaining filters, so every active filter must
        /// pass: lab, then dashboard, then responsible person, then dueType. Each filter is a
        /// deferred LINQ Where, and nothing runs until ToList at the end. The date helpers return
        /// dates without a time, so every comparison with today works on whole days.
        /// </summary>
        private void ApplyFilter()
        {
            // Today is taken once per call, so every filter in this pass uses the same day.
            // next30Days is an inclusive upper bound 30 days ahead.
            var today = DateTime.Today;
            var next30Days = today.AddDays(30);

            // Before the first load finishes, allData is null; an empty sequence keeps the grid
            // and the exports from getting null.
            if (allData == null)
            {
                equipmentMasters = Enumerable.Empty<EquipmentMaster>();
                return;
            }

            var query = allData.AsEnumerable();

            // Lab filter
            if (!string.IsNullOrWhiteSpace(lab))
            {
                // A record with a null LabName never matches a non-empty lab.
                query = query.Where(x =>
                    x.LabName == lab
                );
            }

            // ================= NEW DASHBOARD FILTERS =================
            if (!string.IsNullOrEmpty(filterFromDashboard))
            {
                // A record passes when it is a PM item and any of its seven completion dates lies
                // between from and to inclusive. Example: a window of one week keeps a PM record
                // whose monthly completion falls inside it, even if its other dates lie outside.
                if (filterFromDashboard == "completedpm")
                {
                    query = query.Where(x =>
                        x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d => d >= from && d <= to)
                    );
                }
                else if (filterFromDashboard == "completedcalibration")
                {
                    query = query.Where(x =>
                        x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d => d >= from && d <= to)
                    );
                }
                else if (filterFromDashboard == "safetycritical")
                {
                    // This branch tests Priority rather than the PM or calibration kind, but still
                    // checks the completion window.
                    query = query.Where(x =>
                        x.Priority?.Equals("Safety Critical", StringComparison.OrdinalIgnoreCase) == true &&
                        GetAllCompletedDates(x).Any(d => d >= from && d <= to)
                    );
                }
                else if (filterFromDashboard == "overdue")
                {
                    // Any due date strictly before today counts as overdue; a record due today is
                    // not included.
                    query = query.Where(x =>
                       GetAllDueDates(x).Any(d => d < today)
                   );
                }
            }

            // Responsible person filter
            if (!string.IsNullOrWhiteSpace(responsiblePerson))
            {
                // Keeps the person's records that have any due date on or before 30 days from
                // today. There is no lower bound, so overdue dates also qualify. Example: a record
                // due only in 45 days is dropped, while one overdue by a year is kept.
                query = query.Where(x =>
                    x.ExtraInput2 == responsiblePerson &&
                    GetAllDueDates(x).Any(d => d <= next30Days)
                );
            }         


            // Due filter
            if (!string.IsNullOrEmpty(dueType))
            {
                // A dueType value that matches no case leaves the query unchanged.
                switch (dueType)
                {
                    case "today":
                        // Exact equality works because GetAllDueDates drops the time and today is
                        // at midnight.
                        query = query.Where(x =>
                            GetAllDueDates(x).Any(d => d == today)
                        );
                        break;

                    case "weekly":
                        // Inclusive at both ends, covering eight calendar days: today through
                        // today plus seven.
                        query = query.Where(x =>
                            GetAllDueDates(x).Any(d => d >= today && d <= today.AddDays(7))
                        );
                        break;

                    case "nextmonth":
                        // Matches any due date in the calendar month after the current one. The
                        // year is compared too because in December AddMonths(1) moves into January
                        // of the next year.
                        query = query.Where(x =>
                            GetAllDueDates(x).Any(d =>
                                d.Month == today.AddMonths(1).Month &&
                                d.Year == today.AddMonths(1).Year)
                        );
                        break;

                    case "overdue":
                        // Same test as the overdue dashboard filter, so using both keeps the same
                        // records.
                        query = query.Where(x =>
                            GetAllDueDates(x).Any(d => d < today)
                        );
                        break;

                    case "pmdue":
                        // Unlike overdue, this keeps PM items due today as well as overdue ones.
                        query = query.Where(x =>
                            x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllDueDates(x).Any(d => d <= today)
                        );
                        break;

                    case "calibrationdue":
                        query = query.Where(x =>
                            x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllDueDates(x).Any(d => d <= today)
                        );
                        break;

                    case "completedpm":
                        // The completed cases look back from today. Any completion on or after 30
                        // days ago passes, and there is no upper bound, so a completion dated in
                        // the future also passes.
                        query = query.Where(x =>
                            x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30))
                        );
                        break;

                    case "completedcalibration":
                        query = query.Where(x =>
                            x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30))
                        );
                        break;

                    case "safetycriticalcompleted":
                        // Priority must equal these texts exactly apart from case. A value that
                        // differs in spacing or hyphenation matches none of the three priority
                        // cases.
                        query = query.Where(x =>
                            x.Priority?.Equals("Safety Critical", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30))
                        );
                        break;

                    case "criticalcompleted":
                        query = query.Where(x =>
                            x.Priority?.Equals("Critical", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30))
                        );
                        break;

                    case "noncriticalcompleted":
                        query = query.Where(x =>
                            x.Priority?.Equals("Non-Critical", StringComparison.OrdinalIgnoreCase) == true &&
                            GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30))
                        );
                        break;
                }
            }

            // ToList runs the filters once, so grid paging and the exports do not evaluate them
            // again on each enumeration.
            equipmentMasters = query.ToList();
        }


        /// <summary>
        /// Gathers one record's seven due-date fields, dropping nulls and time parts. ExtraDate2
        /// and ExtraDate4 count as due dates here, matching the grid titles 15 Days Due and 2
        /// Months Due. A record with no due dates gives an empty list, so every Any test on it is
        /// false.
        /// </summary>
        private List<DateTime> GetAllDueDates(EquipmentMaster x)
        {
            return new DateTime?[]
            {
                x.WeeklyCalibrationDue,
                x.ExtraDate2,
                x.MonthlyCalibrationDue,
                x.ExtraDate4,
                x.QuarterlyCalibrationDue,
                x.HalfYearlyCalibrationDue,
                x.YearlyCalibrationDue
            }
            .Where(d => d.HasValue)
            .Select(d => d.Value.Date)
            .ToList();
        }

        /// <summary>
        /// Counterpart for the seven completion fields. ExtraDate1 and ExtraDate3 are completion
        /// fields here, shown in the grid as 15 Days and 2 Months. The export handlers list the
        /// same fields by hand, so changes to the field set must be made in both places.
        /// </summary>
        private List<DateTime> GetAllCompletedDates(EquipmentMaster x)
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
            }
            .Where(d => d.HasValue)
            .Select(d => d.Value.Date)
            .ToList();
        }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Waits for the add dialog to close, then reloads every record and refreshes the grid. The
        /// Add button that triggers this is rendered with Visible false.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddEquipmentMaster>("Add EquipmentMaster", null);
            await OnParametersSetAsync();
            await grid0.Reload();
        }

        /// <summary>
        /// Opened by a row double-click; the dialog receives only the record Id. Clicking the
        /// overlay does not close it.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster> args)
        {
            await DialogService.OpenAsync<EditEquipmentMaster>("Update PM/Calibration Details", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions() { Width = "1080px", Height = "720px", CloseDialogOnOverlayClick =false });
        }

        /// <summary>
        /// Builds an absolute URL for the record's file under the app's base address and opens it
        /// in a new browser tab through window.open. The column holding this button is rendered
        /// hidden.
        /// </summary>
        private async Task ViewFile(int id)
        {
            var url = NavigationManager.ToAbsoluteUri($"api/upload/file/{id}").ToString();
            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }

        /// <summary>
        /// Passes the whole record object, not an Id, to a draggable view dialog.
        /// </summary>
        protected async Task ReportButtonClick(MouseEventArgs args, EquipmentMaster equipmentMaster)
        {
            await DialogService.OpenAsync<EquipmentView>($"", new Dictionary<string, object> { { "equipmentMaster", equipmentMaster } }, new DialogOptions() { Width = "920px", Draggable = true });
        }

        /// <summary>
        /// A null or false answer from the confirm, as from Cancel or closing the dialog, deletes
        /// nothing. The list reloads and the grid refreshes only when the service returns a
        /// non-null result. An exception from the confirm, the delete or the reload is caught and
        /// shown as one error notification.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, EquipmentMaster equipmentMaster)
        {
            try
            {
                bool? confirmResult = await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm", null);

                if (confirmResult == true)
                {
                    if (await LANRAVEX_EQUIPMENT_MASTERService.DeleteEquipmentMaster(equipmentMaster.Id) != null)
                    {
                      await OnParametersSetAsync();
                      await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage() { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete EquipmentMaster" });
            }
        }

        /// <summary>
        /// Chooses a branch by the Value of the picked split-button item, which must match an
        /// ExportItems entry; a null item matches no branch. Each branch builds rows from
        /// equipmentMasters, so the file reflects the current query filters and search text. The
        /// service turns the rows into workbook bytes, which are passed to the downloadFile
        /// JavaScript function with the xlsx MIME type.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value?.ToString() == "xlsx")
            {
                var equipmentList = equipmentMasters?.ToList();

                // A null or empty list returns without any message.
                if (equipmentList == null || !equipmentList.Any())
                return;

                var fileBytes = await LANRAVEX_EQUIPMENT_MASTERService.ExportEquipmentMastersToExcel(equipmentList);

                await JSRuntime.InvokeVoidAsync("downloadFile",
                    "EquipmentMasters.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    fileBytes);
            }
            else if (args?.Value?.ToString() == "upcomingdue")
            {
                var today = DateTime.Today;
                var next30Days = today.AddDays(30);

                // Turns each record into seven pairs of frequency and due date and keeps the pairs
                // due from today through 30 days ahead, inclusive. A record with both weekly and
                // monthly dates in range produces two rows. The Extra 1 and Extra 2 labels come
                // from ExtraDate2 and ExtraDate4. Rows are sorted earliest first.
                var upcomingDueList = equipmentMasters?
                    .SelectMany(x => new[]
                    {
                        new { Equipment = x, Frequency = "Weekly", DueDate = x.WeeklyCalibrationDue },
                        new { Equipment = x, Frequency = "Monthly", DueDate = x.MonthlyCalibrationDue },
                        new { Equipment = x, Frequency = "Quarterly", DueDate = x.QuarterlyCalibrationDue },
                        new { Equipment = x, Frequency = "Half Yearly", DueDate = x.HalfYearlyCalibrationDue },
                        new { Equipment = x, Frequency = "Yearly", DueDate = x.YearlyCalibrationDue },
                        new { Equipment = x, Frequency = "Extra 1", DueDate = x.ExtraDate2 },
                        new { Equipment = x, Frequency = "Extra 2", DueDate = x.ExtraDate4 }
                    })
                    .Where(x =>
                        x.DueDate.HasValue &&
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

                // The file name carries the current local date as yyyyMMdd.
                var fileBytes = await LANRAVEX_EQUIPMENT_MASTERService.ExportUpcomingDueToExcel(upcomingDueList);

                await JSRuntime.InvokeVoidAsync("downloadFile",
                    $"UpcomingDue_{DateTime.Now:yyyyMMdd}.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    fileBytes);
            }

            else if (args?.Value?.ToString() == "lastmonthcompleted")
            {
                var today = DateTime.Today;

                // Example: run in March, the first of March minus one month gives the first of
                // February. Adding a month and subtracting a day then gives the last day of
                // February, whether the 28th or the 29th. Run in January, the range is December of
                // the previous year.
                DateTime firstDayOfLastMonth = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
               DateTime lastDayOfLastMonth = firstDayOfLastMonth.AddMonths(1).AddDays(-1);

                // Same flattening as the upcoming-due export, but over the completion fields. The
                // completion date goes into the export row's DueDate property, and rows are sorted
                // newest first.
                var completedForLastMonthList = equipmentMasters?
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
                x.CompletedDate.HasValue &&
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
                DueDate = x.CompletedDate.Value
            })
            .OrderByDescending(x => x.DueDate)
            .ToList();

                var fileBytes = await LANRAVEX_EQUIPMENT_MASTERService.ExportLastMonthCompletedToExcel(completedForLastMonthList);

                await JSRuntime.InvokeVoidAsync("downloadFile",
                    $"LastMonthCompleted_{DateTime.Now:yyyyMMdd}.xlsx",
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                    fileBytes);

            }

           else if (args?.Value?.ToString() == "customdate")
            {
                // The dialog result is read dynamically by the names From, To and ExportType, so
                // whatever the dialog returns must have those members. A null result, as when the
                // dialog is closed without a choice, exports nothing.
                var result = await DialogService.OpenAsync<ExportCustomDate>("Export PM / Calibration Report", null, new DialogOptions() { Width = "500px", Height = "300px", Resizable = false });

                if (result != null)
                {
                    DateTime? fromDate = result.From;
                    DateTime? toDate = result.To;

                    // Both dates are required; if either is missing, a warning is shown and no
                    // file is made.
                    if (fromDate == null || toDate == null)
                    {
                        NotificationService.Notify(
                            NotificationSeverity.Warning,
                            "Date Required",
                            "Please select both From Date and To Date.");

                        return;
                    }

                    // These locals hide the component's from and to query parameters inside this
                    // branch. Both are cut to midnight, and the comparisons include whole days at
                    // each end.
                    var from = fromDate.Value.Date;
                    var to = toDate.Value.Date;

                    // A missing export type defaults to Due. Any value other than Due or Completed
                    // produces neither a file nor a message.
                    string exportType = result.ExportType?.ToString() ?? "Due";

                    if (exportType == "Due")
                    {
                        // Keeps rows whose due field falls from the from date through the to date,
                        // inclusive, one row per matching field, earliest first. Example: a range
                        // of a single day keeps only fields due on that day.
                        var upcomingDueList = equipmentMasters?
                            .SelectMany(x => new[]
                            {
                        new { Equipment = x, Frequency = "Weekly", DueDate = x.WeeklyCalibrationDue },
                        new { Equipment = x, Frequency = "Monthly", DueDate = x.MonthlyCalibrationDue },
                        new { Equipment = x, Frequency = "Quarterly", DueDate = x.QuarterlyCalibrationDue },
                        new { Equipment = x, Frequency = "Half Yearly", DueDate = x.HalfYearlyCalibrationDue },
                        new { Equipment = x, Frequency = "Yearly", DueDate = x.YearlyCalibrationDue },
                        new { Equipment = x, Frequency = "Extra 1", DueDate = x.ExtraDate2 },
                        new { Equipment = x, Frequency = "Extra 2", DueDate = x.ExtraDate4 }
                            })
                            .Where(x =>
                                x.DueDate.HasValue &&
                                x.DueDate.Value.Date >= from &&
                                x.DueDate.Value.Date <= to)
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

                            // Unlike the xlsx branch, an empty result here is reported to the user
                            // instead of being silently skipped.
                            if (!upcomingDueList.Any())
                            {
                                NotificationService.Notify(
                                    NotificationSeverity.Info,
                                    "No Data",
                                    "No due records found for the selected date range.");

                                return;
                            }

                            var fileBytes = await LANRAVEX_EQUIPMENT_MASTERService.ExportUpcomingDueToExcel(upcomingDueList);

                            // The file name carries the chosen range rather than today's date.
                            await JSRuntime.InvokeVoidAsync("downloadFile",
                                $"CustomDue_{from:yyyyMMdd}_{to:yyyyMMdd}.xlsx",
                                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                                fileBytes);
                        }
                        else if (exportType == "Completed")
                        {
                            // Counterpart over the completion fields. Because from and to are
                            // already dates, the extra .Date calls leave the bounds unchanged.
                            var completedList = equipmentMasters?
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
                                    x.CompletedDate.HasValue &&
                                    x.CompletedDate.Value.Date >= from.Date &&
                                    x.CompletedDate.Value.Date <= to.Date)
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
                                    DueDate = x.CompletedDate.Value
                                })
                         .OrderByDescending(x => x.DueDate)
                                .ToList();

                            if (!completedList.Any())
                            {
                                NotificationService.Notify(
                                    NotificationSeverity.Info,
                                    "No Data",
                                    "No completed PM / Calibration records found for the selected date range.");

                                return;
                            }

                            var fileBytes = await LANRAVEX_EQUIPMENT_MASTERService.ExportCustomCompletedToExcel(completedList);

                            await JSRuntime.InvokeVoidAsync("downloadFile",
                                $"CustomCompleted_{from:yyyyMMdd}_{to:yyyyMMdd}.xlsx",
                                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                                fileBytes);
                        }
                    }
                }
            }
        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Opens the QR dialog for one equipment number; clicking the overlay closes it.
        /// </summary>
        private async Task OpenQrDialog(string EquipmentNumber)
        {
            await DialogService.OpenAsync<QrCodeDialog>(
                "Equipment QR Code",
                new Dictionary<string, object>
                {
                    { "EquipmentNumber", EquipmentNumber }
                },
                new DialogOptions()
                {
                    Width = "360px",
                    Height = "460px",
                    CloseDialogOnOverlayClick = true
                });
        }

        /// <summary>
        /// Calls the downloadQrSvg JavaScript function with the value, so that function must exist
        /// in the page's scripts.
        /// </summary>
        private async Task DownloadQr(string value)
        {
            await JSRuntime.InvokeVoidAsync("downloadQrSvg", value);
        }

        /// <summary>
        /// Defines, in order, the bound data columns that follow the QR and View columns. Each
        /// Property is bound by name, so renaming a model property means updating the string here.
        /// Titles can differ from field names; for example, SiteName is shown as Block and
        /// ExtraInput1 as Master ID. Entries marked not visible are still created, only hidden.
        /// </summary>
        private static readonly (string Property, string Title, bool Visible)[] GridColumns =
        {
            ("EquipmentName", "Equipment Name", true),
            ("EquipmentNumber", "Equipment Number", true),
            ("Id", "Id", false),
            ("CcforProjectOrRequirementId", "Ccfor Project Or Requirement Id", false),
            ("SiteName", "Block", true),
            ("LocationArea", "Location Area", true),
            ("LabName", "Lab Name", true),
            ("ExtraInput1", "Master ID", true),
            ("AssetNumber", "Asset Number", true),
            ("SerialNumber", "Serial Number", true),
            ("Make", "Make", true),
            ("Model", "Model", true),
            ("Specifications", "Specifications", true),
            ("InstallationDate", "Installation Date", true),
            ("Priority", "Priority", true),
            ("PmorCalibrationRequired", "Pmor Calibration Required", true),
            ("PmorCalibrationType", "Pmor Calibration Type", true),
            ("Frequency", "Frequency", true),
            ("WeeklyCalibrationDate", "Weekly Calibration Date", true),
            ("ExtraDate1", "15 Days", true),
            ("MonthlyCalibrationDate", "Monthly Calibration Date", true),
            ("ExtraDate3", "2 Months", true),
            ("QuarterlyCalibrationDate", "Quarterly Calibration Date", true),
            ("HalfYearlyCalibrationDate", "Half Yearly Calibration Date", true),
            ("YearlyCalibrationDate", "Yearly Calibration Date", true),
            ("WeeklyCalibrationDue", "Weekly Calibration Due", true),
            ("ExtraDate2", "15 Days Due", true),
            ("MonthlyCalibrationDue", "Monthly Calibration Due", true),
            ("ExtraDate4", "2 Months Due", true),
            ("QuarterlyCalibrationDue", "Quarterly Calibration Due", true),
            ("HalfYearlyCalibrationDue", "Half Yearly Calibration Due", true),
            ("YearlyCalibrationDue", "Yearly Calibration Due", true),
            ("WarrantyType", "Warranty Type", true),
            ("WarrantyEndDate", "Warranty End Date", true),
            ("ExtendedWarrantyDate", "Extended Warranty Date", true),
            ("PurchaseOrderNumber", "Purchase Order Number", true),
            ("VendorName", "Vendor Name", true),
            ("VendorEmail", "Vendor Email", true),
            ("VendorPhone", "Vendor Phone", true),
            ("IsActive", "Is Active", true),
            ("Remarks", "Remarks", true),
            ("FileName", "File Name", true),
            ("CreatedDate", "Created Date", true),
            ("CreatedBy", "Created By", true),
            ("UpdatedDate", "Updated Date", true),
            ("UpdatedBy", "Updated By", true),
            ("ExtraInput2", "Extra Input2", false),
            ("ExtraInput3", "Extra Input3", false),
            ("ExtraInput4", "Extra Input4", false),
            ("ExtraInput5", "Extra Input5", false)
        };

        /// <summary>
        /// Each pair holds the text shown in the Export menu and the Value that ExportClick
        /// compares against; the Value must match exactly.
        /// </summary>
        private static readonly (string Text, string Value)[] ExportItems =
        {
            ("Excel", "xlsx"),
            ("Upcoming Due", "upcomingdue"),
            ("Last Month Completed", "lastmonthcompleted"),
            ("Custom Date", "customdate")
        };

        /// <summary>
        /// Builds the page by hand: a page title, then a stack holding the header row, the search
        /// box and the grid row. Sequence numbers are fixed literals, so Blazor's diff can pair
        /// frames between renders. A new frame needs a number that keeps increasing within its
        /// fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "EquipmentMasters")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // Search runs on every keystroke, not only when the box loses focus.
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", (int?)12);
                    row.AddAttribute(17, "ChildContent", (RenderFragment)BuildGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(20);
            row.AddAttribute(21, "Size", (int?)12);
            row.AddAttribute(22, "SizeMD", (int?)6);
            row.AddAttribute(23, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(24);
                column.AddAttribute(25, "Text", "Due Equipment Details");
                column.AddAttribute(26, "TextStyle", TextStyle.H5);
                column.AddAttribute(27, "TagName", TagName.H1);
                column.AddAttribute(28, "Style", "margin: 0");
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(30);
            row.AddAttribute(31, "Size", (int?)12);
            row.AddAttribute(32, "SizeMD", (int?)6);
            row.AddAttribute(33, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(34);
                column.AddAttribute(35, "Orientation", Orientation.Horizontal);
                column.AddAttribute(36, "AlignItems", AlignItems.Center);
                column.AddAttribute(37, "JustifyContent", JustifyContent.End);
                column.AddAttribute(38, "Gap", "0.5rem");
                column.AddAttribute(39, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(40);
                    buttons.AddAttribute(41, "Icon", "get_app");
                    buttons.AddAttribute(42, "Text", "Export");
                    buttons.AddAttribute(43, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(44, "Variant", Variant.Flat);
                    buttons.AddAttribute(45, "Shade", Shade.Lighter);
                    buttons.AddAttribute(46, "ChildContent", (RenderFragment)(items =>
                    {
                        // Every menu item reuses sequence numbers 47 to 49, which is how Blazor
                        // expects loops to be written.
                        foreach (var (text, value) in ExportItems)
                        {
                            items.OpenComponent<RadzenSplitButtonItem>(47);
                            items.AddAttribute(48, "Text", text);
                            items.AddAttribute(49, "Value", value);
                            items.CloseComponent();
                        }
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(50);
                    buttons.AddAttribute(51, "Icon", "add_circle_outline");
                    buttons.AddAttribute(52, "Text", "Add");
                    buttons.AddAttribute(53, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(54, "Variant", Variant.Flat);
                    // The Add button is rendered but hidden, so AddButtonClick cannot be reached
                    // from this page as built.
                    buttons.AddAttribute(55, "Visible", false);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        private void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<EquipmentMaster>>(60);
            column.AddAttribute(61, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddAttribute(62, "ColumnWidth", "200px");
            column.AddAttribute(63, "AllowFiltering", true);
            column.AddAttribute(64, "FilterMode", FilterMode.SimpleWithMenu);
            column.AddAttribute(65, "AllowPaging", true);
            column.AddAttribute(66, "AllowSorting", true);
            column.AddAttribute(67, "ShowPagingSummary", true);
            column.AddAttribute(68, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Data is read from equipmentMasters on each render, which is how the results of
            // Search and ApplyFilter reach the grid.
            column.AddAttribute(69, "Data", equipmentMasters);
            // The starting page size equals the smallest entry in PageSizeOptions.
            column.AddAttribute(70, "PageSize", 5);
            column.AddAttribute(71, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<EquipmentMaster>>(this, EditRow));
            column.AddAttribute(72, "Columns", (RenderFragment)BuildColumns);
            // Stores the grid instance in grid0; Search, AddButtonClick and GridDeleteButtonClick
            // use it for paging and reloads.
            column.AddComponentReferenceCapture(73, value => grid0 = (RadzenDataGrid<EquipmentMaster>)value);
            column.CloseComponent();
        }

        /// <summary>
        /// Adds the QR and View button columns first, then one bound column per GridColumns entry,
        /// then the hidden View File and delete columns.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<RadzenDataGridColumn<EquipmentMaster>>(80);
            columns.AddAttribute(81, "Title", "QR");
            columns.AddAttribute(82, "Width", "120px");
            columns.AddAttribute(83, "Filterable", false);
            columns.AddAttribute(84, "Sortable", false);
            columns.AddAttribute(85, "TextAlign", TextAlign.Center);
            // Each row's template captures its own item, so the button opens the QR for that row's
            // EquipmentNumber.
            columns.AddAttribute(86, "Template", (RenderFragment<EquipmentMaster>)(item => cell =>
            {
                cell.OpenComponent<RadzenButton>(87);
                cell.AddAttribute(88, "ButtonStyle", ButtonStyle.Primary);
                cell.AddAttribute(89, "Icon", "qr_code_scanner");
                cell.AddAttribute(90, "Size", ButtonSize.Medium);
                cell.AddAttribute(91, "Shade", Shade.Lighter);
                cell.AddAttribute(92, "Variant", Variant.Flat);
                cell.AddAttribute(93, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQrDialog(item.EquipmentNumber)));
                // Stops the click from bubbling to the row, so only the button handles it.
                cell.AddEventStopPropagationAttribute(94, "onclick", true);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<EquipmentMaster>>(100);
            columns.AddAttribute(101, "Title", "View");
            columns.AddAttribute(102, "Filterable", false);
            columns.AddAttribute(103, "Sortable", false);
            columns.AddAttribute(104, "Width", "100px");
            columns.AddAttribute(105, "TextAlign", TextAlign.Center);
            columns.AddAttribute(106, "Template", (RenderFragment<EquipmentMaster>)(equipmentMaster => cell =>
            {
                cell.OpenComponent<RadzenButton>(107);
                cell.AddAttribute(108, "ButtonStyle", ButtonStyle.Primary);
                cell.AddAttribute(109, "Icon", "print");
                cell.AddAttribute(110, "Size", ButtonSize.Medium);
                cell.AddAttribute(111, "Shade", Shade.Lighter);
                cell.AddAttribute(112, "Variant", Variant.Flat);
                cell.AddAttribute(113, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(args, equipmentMaster)));
                cell.AddEventStopPropagationAttribute(114, "onclick", true);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            foreach (var (property, title, visible) in GridColumns)
            {
                columns.OpenComponent<RadzenDataGridColumn<EquipmentMaster>>(120);
                columns.AddAttribute(121, "Property", property);
                columns.AddAttribute(122, "Title", title);
                // Visible is set only when false, so visible columns keep the grid's default.
                // Leaving out sequence 123 for those columns is allowed by the diff.
                if (!visible)
                {
                    columns.AddAttribute(123, "Visible", false);
                }
                columns.CloseComponent();
            }

            columns.OpenComponent<RadzenDataGridColumn<EquipmentMaster>>(130);
            columns.AddAttribute(131, "Title", "View File");
            columns.AddAttribute(132, "Width", "100px");
            columns.AddAttribute(133, "TextAlign", TextAlign.Center);
            // This column is hidden; its button would open the record's file through ViewFile.
            columns.AddAttribute(134, "Visible", false);
            columns.AddAttribute(135, "Template", (RenderFragment<EquipmentMaster>)(item => cell =>
            {
                cell.OpenComponent<RadzenButton>(136);
                cell.AddAttribute(137, "Icon", "visibility");
                cell.AddAttribute(138, "Text", "View");
                cell.AddAttribute(139, "Size", ButtonSize.Small);
                cell.AddAttribute(140, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewFile(item.Id)));
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<RadzenDataGridColumn<EquipmentMaster>>(150);
            columns.AddAttribute(151, "Filterable", false);
            columns.AddAttribute(152, "Sortable", false);
            columns.AddAttribute(153, "Width", "70px");
            columns.AddAttribute(154, "TextAlign", TextAlign.Center);
            // The delete column is also rendered hidden, so GridDeleteButtonClick is reached only
            // if this is changed.
            columns.AddAttribute(155, "Visible", false);
            columns.AddAttribute(156, "Template", (RenderFragment<EquipmentMaster>)(equipmentMaster => cell =>
            {
                cell.OpenComponent<RadzenButton>(157);
                cell.AddAttribute(158, "ButtonStyle", ButtonStyle.Danger);
                cell.AddAttribute(159, "Icon", "delete");
                cell.AddAttribute(160, "Size", ButtonSize.Medium);
                cell.AddAttribute(161, "Shade", Shade.Lighter);
                cell.AddAttribute(162, "Variant", Variant.Flat);
                cell.AddAttribute(163, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, equipmentMaster)));
                cell.AddEventStopPropagationAttribute(164, "onclick", true);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

    }
}
