/*
 * Builds the figures and chart lists for a management report page covering tickets, PM and
 * calibration, work logs, PR/PO tracking, audit actions and projects. Initialisation loads the
 * equipment master list once, then runs six loaders in a fixed order; each loader fetches its rows
 * from a service, keeps those inside the fromDate–toDate range and writes counters or chart lists
 * into the page's fields. The ticket and PM/calibration loaders both read the equipment list, so
 * it has to be loaded before them. ApplyGlobalFilters reruns the same loaders with the current
 * dates but keeps the equipment list from initialisation.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.LANRAVEX_PRPO;
using BriviTro.Models.LANRAVEX_TICKET;
using BriviTro.Models.LANRAVEX_WORK;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using System.Linq;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/mis-report")]
    public partial class MISReport
    {

        protected IEnumerable<BriviTro.Models.LANRAVEX_TICKET.Ticket> tickets;
        private int TotalTickets;
        private int OpenTickets;
        private int ClosedTickets;
        private decimal TotalSparesCost;
        private decimal TotalManHours;
        private int TotalPMCompleted;
        private int TotalCalibrationCompleted;
        private int PMOverdue;
        private int CalibrationOverdue;
        private int TotalEquipment;
        private decimal PMCalibrationAchievement;
        protected IEnumerable<WorkLog> workLogs;
        private int TotalCount;
        private int RMCount;
        private int ImprovementCount;
        private int PMCount;
        private int KaizenCount;
        private int QMSCount;
        protected IEnumerable<PrpoTracking> prpoTrackings;
        private int TotalPO;
        private int PendingPO;
        private int ReleasedPO;
        private decimal TotalBudgetUsed;
        private decimal LastMonthSpend;
        private decimal ThisMonthSpend;
        private int TotalAudits;
        private int OpenAudits;
        private int ClosedAudits;
        private int OverdueAudits;
        private int TotalProjects;
        private int OngoingProjects;
        private int CompletedProjects;
        private decimal TotalProjectBudgetUsed;
        private List<EquipmentMaster> equipmentMasters;
        /// <summary>
        /// The default range is the last 30 days up to today. The ticket loader does nothing while
        /// either date is null, but the other loaders fall back to these same defaults.
        /// </summary>
        private DateTime? fromDate = DateTime.Today.AddDays(-30);
        private DateTime? toDate = DateTime.Today;
        protected IEnumerable<Ticket> FilteredTickets;
        private List<ChartData> WorkTypeChartData;
        private List<ChartData> PriorityChartData;
        private List<ChartData> PriorityCompletedChartData;
        private List<ChartData> PMCalibrationTypeChartData;

        /// <summary>
        /// Pairs a label with a count and is the row type for all four chart lists.
        /// </summary>
        public class ChartData
        {
            public string Category { get; set; }
            public int Value { get; set; }
        }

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
        public AOL_TICKETService AOL_TICKETService { get; set; }

        [Inject]
        protected AOL_InventoryService InventoryService { get; set; }

        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService EquipmentService { get; set; }

        /// <summary>
        /// The percentage of equipment masters that no filtered ticket points at, rounded to two
        /// decimals; the ticket loader sets it.
        /// </summary>
        public double EquipmentAvailabilityPercent { get; set; }

        [Inject]
        public AOL_WORKService AOL_WORKService { get; set; }

        [Inject]
        public AOL_PRPOService AOL_PRPOService { get; set; }

        [Inject]
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }


        protected override async Task OnInitializedAsync()
        {
            // This is loaded once, before any loader runs, because LoadTicketDashboard and
            // LoadPMCalibrationDashboard both read equipmentMasters.
            equipmentMasters = (await EquipmentService.GetEquipmentMasters(new Radzen.Query())).ToList();
            await LoadTicketDashboard();
            await LoadPMCalibrationDashboard();
            await LoadWorkDashboard();
            await LoadPRPODashboard();
            await LoadSafetyDashboard();
            await LoadProjectDashboard();

        }

        /// <summary>
        /// Reruns every loader in the initialisation order with the current dates; equipmentMasters
        /// is not fetched again.
        /// </summary>
        private async Task ApplyGlobalFilters()
        {
            await LoadTicketDashboard();
            await LoadPMCalibrationDashboard();
            await LoadWorkDashboard();
            await LoadPRPODashboard();
            await LoadSafetyDashboard();
            await LoadProjectDashboard();
        }

        private async Task LoadTicketDashboard()
        {
            // Both dates are required, so the ticket figures keep their previous values while
            // either date is empty.
            if (fromDate == null || toDate == null)
                return;

            FilteredTickets = await AOL_TICKETService.GetFilteredTickets(fromDate.Value, toDate.Value, null, null);

            // Ticket counts
            TotalTickets = FilteredTickets.Count();
            // Status matching is exact and case-sensitive, so any status other than these four is
            // counted as neither open nor closed.
            OpenTickets = FilteredTickets.Count(x => x.TicketStatus == "Open" || x.TicketStatus == "Assigned");
            ClosedTickets = FilteredTickets.Count(x => x.TicketStatus == "Closed" || x.TicketStatus == "Resolved");

            // Total spares cost
            var allTicketInventoryUsage = (await InventoryService.GetInventoryUsages(new Query())).ToList();
            // Usage rows are tied to tickets through ReferenceDocNo; all usages are fetched and
            // then filtered in memory.
            var filteredTicketNumbers = FilteredTickets.Select(x => x.TicketNumber).ToList();
            var ticketInventoryUsage = allTicketInventoryUsage.Where(x => filteredTicketNumbers.Contains(x.ReferenceDocNo)).ToList();
            // A missing quantity or cost counts as zero, so 3 units at 12.50 add 37.50 while a row
            // with no cost adds nothing.
            TotalSparesCost = ticketInventoryUsage.Sum(x => x.QuantityUsed.GetValueOrDefault() * x.UnitCost.GetValueOrDefault());

            // Total man hours
            TotalManHours = FilteredTickets.Sum(t =>
            {
                // A ticket lacking either time adds nothing, and a span where the end comes before
                // the start is clamped to zero.
                if (t.WorkStartTime != null && t.WorkEndTime != null)
                {
                    // For example, a start at 09:00 and an end at 11:30 give 2.5 hours.
                    var hrs = (decimal)(t.WorkEndTime.Value - t.WorkStartTime.Value).TotalHours;
                    return hrs > 0 ? hrs : 0;
                }
                return 0;
            });

            // Equipment availability
            int totalEquipment = equipmentMasters.Count();
            // Each distinct EquipmentId counts once, however many tickets it has.
            int equipmentUnderTicket = FilteredTickets.Select(x => x.EquipmentId).Distinct().Count();
            // Downtime runs from ticket creation to work end and only covers tickets whose status
            // is exactly "Closed"; negative spans count as zero.
            double totalDowntimeHours = FilteredTickets
                .Where(x => x.TicketStatus == "Closed" && x.WorkEndTime != null)
                .Sum(x =>
                {
                    double diff = (x.WorkEndTime.Value - x.CreatedAt).TotalHours;
                    return diff > 0 ? diff : 0;
                });

            // With 40 equipment records and 6 distinct ones under tickets, the result is (40 − 6)
            // / 40 × 100 = 85.00; with no equipment it is 0.
            EquipmentAvailabilityPercent = totalEquipment > 0
                ? Math.Round((((double)(totalEquipment - equipmentUnderTicket) / totalEquipment) * 100), 2)
                : 0;


            // Work type chart
            WorkTypeChartData = FilteredTickets
                .GroupBy(x => x.WorkType)
                .Select(g => new MISReport.ChartData
                {
                    Category = string.IsNullOrWhiteSpace(g.Key) ? "Unknown" : g.Key,
                    Value = g.Count()               
                })
                .OrderByDescending(x => x.Value)
                .ToList();

            // Priority chart
            PriorityChartData = FilteredTickets
                .GroupBy(x => x.Priority)
                .Select(g => new MISReport.ChartData
                {
                    Category = string.IsNullOrWhiteSpace(g.Key) ? "Unknown" : g.Key,
                    Value = g.Count()
                })
                .OrderByDescending(x => x.Value)
                .ToList();

            // Queues a re-render so the page shows the newly computed values.
            StateHasChanged();
        }

        private async Task LoadPMCalibrationDashboard()
        {
            // This counts every equipment record, whatever its PM or calibration setting.
            TotalEquipment = equipmentMasters.Count();
            // Dates are cut to the day, and a null date falls back to the same 30-day default.
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;

            // A PM record offers up to seven completion dates, and each one inside the range
            // counts separately, so a weekly date on the 3rd and a monthly date on the 10th add 2.
            TotalPMCompleted = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "PM")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                    x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                })
                .Count(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to);

            // This is the same count for records marked exactly "Calibration"; records with any
            // other value fall into neither total.
            TotalCalibrationCompleted = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "Calibration")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                    x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                })
                .Count(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to);

            // Overdue uses the due columns together with ExtraDate2 and ExtraDate4, and compares
            // them with today rather than with the chosen range.
            PMOverdue = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "PM")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDue, x.ExtraDate2, x.MonthlyCalibrationDue, x.ExtraDate4,
                    x.QuarterlyCalibrationDue, x.HalfYearlyCalibrationDue, x.YearlyCalibrationDue
                })
                .Count(d => d.HasValue && d.Value.Date < DateTime.Today);

            CalibrationOverdue = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "Calibration")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDue, x.ExtraDate2, x.MonthlyCalibrationDue, x.ExtraDate4,
                    x.QuarterlyCalibrationDue, x.HalfYearlyCalibrationDue, x.YearlyCalibrationDue
                })
                .Count(d => d.HasValue && d.Value.Date < DateTime.Today);

            int totalDone = TotalPMCompleted + TotalCalibrationCompleted;
            int totalOverdue = PMOverdue + CalibrationOverdue;
            // Planned work is taken as completed dates plus overdue due dates.
            int totalPlanned = totalDone + totalOverdue;

            // For example, 18 done and 6 overdue give 18 / 24 × 100 = 75.0; with nothing planned
            // the value is 0.
            PMCalibrationAchievement = totalPlanned > 0
                ? Math.Round((decimal)totalDone / totalPlanned * 100, 1)
                : 0;

            // Covers all equipment whatever its type, with a blank Priority grouped as "Unknown".
            // Each group's value is its count of in-range completion dates, and groups with zero
            // are dropped.
            PriorityCompletedChartData = equipmentMasters
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Priority) ? "Unknown" : x.Priority)
                .Select(g => new ChartData
                {
                    Category = g.Key,
                    Value = g.Sum(x =>
                        new DateTime?[]
                        {
                            x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                            x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                        }.Count(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to)
                    )
                })
                .Where(x => x.Value > 0)
                .OrderByDescending(x => x.Value)
                .ToList();

            // This counts equipment rather than dates: a record is included once if any of its
            // completion dates falls inside the range, and it is then grouped by
            // PmorCalibrationType.
            PMCalibrationTypeChartData = equipmentMasters
                .Where(x => new DateTime?[]
                    {
                        x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                        x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                    }.Any(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to)
                )
                .GroupBy(x => string.IsNullOrWhiteSpace(x.PmorCalibrationType) ? "Unknown" : x.PmorCalibrationType)
                .Select(g => new ChartData
                {
                    Category = g.Key,
                    Value = g.Count()
                })
                .OrderByDescending(x => x.Value)
                .ToList();

        }



        // Work logs done in the chosen dates, counted by category as WorkHome counts them.
        private async Task LoadWorkDashboard()
        {
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;

            // The upper bound is the start of the day after toDate, so the whole of that day is
            // included; every log is fetched and then filtered in memory.
            workLogs = (await AOL_WORKService.GetWorkLogs()).Where(x => x.WorkDoneDate >= from && x.WorkDoneDate < to.AddDays(1)).ToList();
            // Null categories become empty strings, and all categories are trimmed and lower-cased
            // before matching.
            var categories = workLogs.Select(x => (x.WorkCategory ?? "").Trim().ToLower()).ToList();

            TotalCount = categories.Count;
            // Only R&M needs an exact match; the other buckets use substring tests, so one log can
            // count in several buckets. For example, "kaizen improvement" counts in both
            // Improvement and Kaizen, and any text containing "pm" counts as PM.
            RMCount = categories.Count(c => c == "r&m");
            ImprovementCount = categories.Count(c => c.Contains("improvement"));
            PMCount = categories.Count(c => c.Contains("pm") || c.Contains("calibration"));
            KaizenCount = categories.Count(c => c.Contains("kaizen"));
            QMSCount = categories.Count(c => c.Contains("qms"));
        }

        // PR lines raised in the chosen dates: released once they carry a PO number (as the PR/PO list filters them);
        // spend of this and last calendar month by PO date.
        private async Task LoadPRPODashboard()
        {
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;
            // This is midnight on the first day of the current month, and it anchors both monthly
            // spend windows.
            DateTime thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            // The unfiltered list is kept because the monthly spend figures ignore the chosen
            // range.
            var all = await AOL_PRPOService.GetPrpoTrackings();
            prpoTrackings = all.Where(x => x.Prdate >= from && x.Prdate < to.AddDays(1)).ToList();

            TotalPO = prpoTrackings.Count();
            // An empty or null PO number marks a line as pending, so pending plus released always
            // equals TotalPO.
            PendingPO = prpoTrackings.Count(x => string.IsNullOrEmpty(x.Ponumber));
            ReleasedPO = prpoTrackings.Count(x => !string.IsNullOrEmpty(x.Ponumber));
            // Only released lines are summed, and a missing value counts as zero.
            TotalBudgetUsed = prpoTrackings.Where(x => !string.IsNullOrEmpty(x.Ponumber)).Sum(x => x.TotalValueWithTax ?? 0);
            // This is selected by PO date across all lines; in March, for example, the window runs
            // from 1 March up to but not including 1 April.
            ThisMonthSpend = all.Where(x => x.Podate >= thisMonth && x.Podate < thisMonth.AddMonths(1)).Sum(x => x.TotalValueWithTax ?? 0);
            // AddMonths(-1) goes back across the year boundary, so in January the window covers
            // December of the previous year.
            LastMonthSpend = all.Where(x => x.Podate >= thisMonth.AddMonths(-1) && x.Podate < thisMonth).Sum(x => x.TotalValueWithTax ?? 0);
        }

        // Audit actions dated in the chosen dates, counted as SafetyHome counts them.
        private async Task LoadSafetyDashboard()
        {
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;

            var auditActions = (await AOL_AuditActionsService.GetAuditActions()).Where(x => x.ActionDate >= from && x.ActionDate < to.AddDays(1)).ToList();

            TotalAudits = auditActions.Count;
            // Statuses are matched exactly, so an action with any other status counts as neither
            // open nor closed.
            OpenAudits = auditActions.Count(x => x.ActionStatus == "Open");
            ClosedAudits = auditActions.Count(x => x.ActionStatus == "Closed");
            // This is independent of OpenAudits: any action with a due date before today whose
            // status is not "Closed" counts, whatever that status is.
            OverdueAudits = auditActions.Count(x => x.ClosureDueDate.HasValue && x.ClosureDueDate.Value < DateTime.Today && x.ActionStatus != "Closed");
        }

        // Projects created in the chosen dates; ongoing until their status is "Completed".
        private async Task LoadProjectDashboard()
        {
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;

            // Projects are selected by their CreatedAt date, with the end of the range running to
            // the end of toDate.
            var projects = (await AOL_ProjectService.GetProjectsMasters()).Where(x => x.CreatedAt >= from && x.CreatedAt < to.AddDays(1)).ToList();

            TotalProjects = projects.Count;
            CompletedProjects = projects.Count(x => x.ProjectStatus == "Completed");
            // Every project whose status is not exactly "Completed" counts as ongoing.
            OngoingProjects = TotalProjects - CompletedProjects;
            // A null ActualBudget adds zero, and completed and ongoing projects are summed
            // together.
            TotalProjectBudgetUsed = projects.Sum(x => x.ActualBudget ?? 0);
        }

        #region Helper Methods to Provide Data
        /// <summary>
        /// Returns a data URI for the bytes, always labelled as PNG, or null when the array is null
        /// or empty.
        /// </summary>
        private string GetImage(byte[] imageBytes)
        {
            if (imageBytes == null || imageBytes.Length == 0)
                return null;
            else
                return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }
        #endregion
    }
}
