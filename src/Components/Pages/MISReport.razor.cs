using BriviTro.Models.AOL_AU;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_INSTRUCTIONS;
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.AOL_PRPO;
using BriviTro.Models.AOL_PROJECT;
using BriviTro.Models.AOL_TICKET;
using BriviTro.Models.AOL_WORK;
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

        protected IEnumerable<BriviTro.Models.AOL_TICKET.Ticket> tickets;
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
        public AOL_EQUIPMENT_MASTERService EquipmentService { get; set; }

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
            equipmentMasters = (await EquipmentService.GetEquipmentMasters(new Radzen.Query())).ToList();
            await LoadTicketDashboard();
            await LoadPMCalibrationDashboard();
            await LoadWorkDashboard();
            await LoadPRPODashboard();
            await LoadSafetyDashboard();
            await LoadProjectDashboard();

        }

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
            if (fromDate == null || toDate == null)
                return;

            FilteredTickets = await AOL_TICKETService.GetFilteredTickets(fromDate.Value, toDate.Value, null, null);

            // Ticket counts
            TotalTickets = FilteredTickets.Count();
            OpenTickets = FilteredTickets.Count(x => x.TicketStatus == "Open" || x.TicketStatus == "Assigned");
            ClosedTickets = FilteredTickets.Count(x => x.TicketStatus == "Closed" || x.TicketStatus == "Resolved");

            // Total spares cost
            var allTicketInventoryUsage = (await InventoryService.GetInventoryUsages(new Query())).ToList();
            var filteredTicketNumbers = FilteredTickets.Select(x => x.TicketNumber).ToList();
            var ticketInventoryUsage = allTicketInventoryUsage.Where(x => filteredTicketNumbers.Contains(x.ReferenceDocNo)).ToList();
            TotalSparesCost = ticketInventoryUsage.Sum(x => x.QuantityUsed.GetValueOrDefault() * x.UnitCost.GetValueOrDefault());

            // Total man hours
            TotalManHours = FilteredTickets.Sum(t =>
            {
                if (t.WorkStartTime != null && t.WorkEndTime != null)
                {
                    var hrs = (decimal)(t.WorkEndTime.Value - t.WorkStartTime.Value).TotalHours;
                    return hrs > 0 ? hrs : 0;
                }
                return 0;
            });

            // Equipment availability
            int totalEquipment = equipmentMasters.Count();
            int equipmentUnderTicket = FilteredTickets.Select(x => x.EquipmentId).Distinct().Count();
            double totalDowntimeHours = FilteredTickets
                .Where(x => x.TicketStatus == "Closed" && x.WorkEndTime != null)
                .Sum(x =>
                {
                    double diff = (x.WorkEndTime.Value - x.CreatedAt).TotalHours;
                    return diff > 0 ? diff : 0;
                });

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

            StateHasChanged();
        }

        private async Task LoadPMCalibrationDashboard()
        {
            TotalEquipment = equipmentMasters.Count();
            DateTime from = fromDate?.Date ?? DateTime.Today.AddDays(-30);
            DateTime to = toDate?.Date ?? DateTime.Today;

            TotalPMCompleted = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "PM")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                    x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                })
                .Count(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to);

            TotalCalibrationCompleted = equipmentMasters
                .Where(x => x.PmorCalibrationRequired == "Calibration")
                .SelectMany(x => new DateTime?[]
                {
                    x.WeeklyCalibrationDate, x.ExtraDate1, x.MonthlyCalibrationDate, x.ExtraDate3,
                    x.QuarterlyCalibrationDate, x.HalfYearlyCalibrationDate, x.YearlyCalibrationDate
                })
                .Count(d => d.HasValue && d.Value.Date >= from && d.Value.Date <= to);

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
            int totalPlanned = totalDone + totalOverdue;

            PMCalibrationAchievement = totalPlanned > 0
                ? Math.Round((decimal)totalDone / totalPlanned * 100, 1)
                : 0;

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



        #region Helper Methods to Provide Data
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
