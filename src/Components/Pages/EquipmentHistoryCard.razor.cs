/*
 * Builds an equipment reliability dashboard for signed-in users, drawing the page in code through
 * BuildRenderTree. LoadDashboardData fetches every ticket and equipment master row, builds the
 * dropdown options, applies the selected date, lab and equipment filters in memory and stores six
 * KPI values in properties. The render methods read those properties to draw a filter card and a
 * KPI panel, and helper builders handle the repeated columns, pickers, dropdowns and cards. Each
 * picker or dropdown writes its selection back through ValueChanged and then starts a full reload
 * through Change. Every filter change therefore recomputes all KPIs from freshly fetched data.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Services;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Excel;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/equipment-history-card")]
    public class EquipmentHistoryCard : ComponentBase
    {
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
        /// <summary>
        /// Source of the ticket rows whose CreatedAt, WorkEndTime, TicketStatus, WorkLocation and
        /// EquipmentId drive every KPI.
        /// </summary>
        [Inject]
        protected AOL_TICKETService TicketService { get; set; }

        [Inject]
        protected AOL_InventoryService InventoryService { get; set; }

        /// <summary>
        /// Supplies equipment master rows; LabName and EquipmentNumber feed the lab and equipment
        /// dropdowns and the equipment count.
        /// </summary>
        [Inject] public LANRAVEX_EQUIPMENT_MASTERService EquipmentService { get; set; }

        /// <summary>
        /// Full equipment master list from the latest load, replaced each time LoadDashboardData
        /// runs.
        /// </summary>
        private List<EquipmentMaster> equipmentMasters = new();

        /// <summary>
        /// Dropdown option lists, rebuilt on every load; they start empty so the dropdowns can
        /// render before the first load finishes.
        /// </summary>
        protected IEnumerable<string> Labs { get; set; } = new List<string>();
        protected IEnumerable<string> Locations { get; set; } = new List<string>();
        protected IEnumerable<string> Departments { get; set; } = new List<string>();
        protected IEnumerable<string> Equipments { get; set; } = new List<string>();

        /// <summary>
        /// Filter selections; null or whitespace means that filter is not applied. ValueChanged
        /// callbacks set them and LoadDashboardData reads them.
        /// </summary>
        protected DateTime? FromDate { get; set; }
        protected DateTime? ToDate { get; set; }
        protected string SelectedLocation { get; set; }
        protected string SelectedDepartment { get; set; }
        protected string SelectedEquipment { get; set; }
        protected string SelectedLab { get; set; }

        /// <summary>
        /// KPI results, written only by LoadDashboardData and read by BuildKpiPanel when the page
        /// renders.
        /// </summary>
        protected int TotalEquipmentCount { get; set; }
        protected int TotalTickets { get; set; }
        protected double TotalBreakdownHours { get; set; }
        protected double EquipmentAvailabilityPercent { get; set; }
        public double MTTRHours { get; set; }
        public double MTBFHours { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }


        /// <summary>
        /// Loads data once when the component first initializes; later loads come from filter
        /// changes and ClearFilters.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadDashboardData();
        }

       

        /// <summary>
        /// Refetches everything on each call instead of reusing equipmentMasters. Dropdown options
        /// are derived first, then tickets are narrowed by date, location, lab and equipment, and
        /// the KPIs are computed from whatever tickets remain.
        /// </summary>
        private async Task LoadDashboardData()
        {
            // 1. Fetch Ticket Data
            var ticketsQuery = await TicketService.GetTickets(query: null);
            // Materialized so the date, location, lab and equipment filters below run in memory
            // and can be applied one after another with ToList.
            var tickets = ticketsQuery.ToList();

            // 2. Extract Filters & Equipment master
            var equipmentQueryMaster = await EquipmentService.GetEquipmentMasters(query: new Radzen.Query());
            equipmentMasters = equipmentQueryMaster.ToList();
            // Location options come from tickets, not equipment masters, and are computed before
            // any filtering, so they list every location found in the fetched tickets.
            Locations = tickets.Select(x => x.WorkLocation).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().OrderBy(x => x).ToList();
            
            // The equipment dropdown narrows to the selected lab's equipment numbers; blank and
            // duplicate numbers are dropped and the rest are sorted.
            if (!string.IsNullOrWhiteSpace(SelectedLab))
            {
                Equipments = equipmentMasters
                    .Where(x => x.LabName == SelectedLab)
                    .Select(x => x.EquipmentNumber)
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct()
                    .OrderBy(x => x)
                    .ToList();
            }
            else
            {
                Equipments = equipmentMasters
                    .Select(x => x.EquipmentNumber)
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct()
                    .OrderBy(x => x)
                    .ToList();
            }
            // Lab options are built from all masters, so choosing a lab does not shrink the lab
            // list itself.
            Labs = equipmentMasters.Select(x => x.LabName).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().OrderBy(x => x).ToList();
            // Both bounds compare dates only and are inclusive: with FromDate and ToDate on the
            // same day, a ticket created at 23:59 that day is kept.
            if (FromDate != null)
                tickets = tickets.Where(x => x.CreatedAt.Date >= FromDate.Value.Date).ToList();

            if (ToDate != null)
                tickets = tickets.Where(x => x.CreatedAt.Date <= ToDate.Value.Date).ToList();

            // Exact string match on WorkLocation; a ticket with a blank location is dropped
            // whenever a location is selected.
            if (!string.IsNullOrWhiteSpace(SelectedLocation))
                tickets = tickets.Where(x => x.WorkLocation == SelectedLocation).ToList();

            // 3. Filter Equipment Master
            var equipmentQuery = equipmentMasters.AsQueryable();
            // Tickets are tied to equipment by matching the ticket's EquipmentId against
            // EquipmentNumber; tickets whose id is not in the selected lab are dropped.
            if (!string.IsNullOrWhiteSpace(SelectedLab))
            {
                equipmentQuery = equipmentQuery.Where(x => x.LabName == SelectedLab);
                // Materialized once so the Contains check inside the ticket predicate does not
                // re-run the lab query for every ticket.
                var labEquipmentNumbers = equipmentQuery.Select(x => x.EquipmentNumber).ToList();
                tickets = tickets.Where(x => labEquipmentNumbers.Contains(x.EquipmentId)).ToList();
            }
            if (!string.IsNullOrWhiteSpace(SelectedEquipment))
            {
                // Applied after the lab filter, so with both set the count and the tickets reflect
                // the intersection; an equipment outside the selected lab leaves zero equipment.
                equipmentQuery = equipmentQuery.Where(x => x.EquipmentNumber == SelectedEquipment);
                tickets = tickets.Where(x => x.EquipmentId == SelectedEquipment).ToList();
            }

            // Counts master rows left after the lab and equipment filters; with neither set this
            // is every master row.
            TotalEquipmentCount = equipmentQuery.Count();

            // 4. Calculate KPIs
            TotalTickets = tickets.Count;

            // Calculate hours from closed tickets (creation to closure time)
            TotalBreakdownHours = Math.Round(tickets
                .Where(x => x.TicketStatus == "Closed" && x.WorkEndTime.HasValue)
                .Sum(x =>
                {
                    // Negative spans, where WorkEndTime is before CreatedAt, count as zero.
                    // Example: created at 08:00 and ended at 14:30 the same day gives 6.5 hours.
                    // The total is rounded to one decimal.
                    var duration = (x.WorkEndTime.Value - x.CreatedAt).TotalHours;
                    return duration > 0 ? duration : 0;
                }), 1);

            // Availability = Equipment without tickets in the period / Total Equipment
            int equipmentWithOpenTickets = tickets
                .Where(x => !string.IsNullOrWhiteSpace(x.EquipmentId))
                .Select(x => x.EquipmentId)
                .Distinct()
                .Count();

            // The count used here is the number of distinct non-blank EquipmentId values among the
            // filtered tickets, whatever their status. Example: 10 equipment with tickets on 3
            // distinct ids gives (10 - 3) / 10 * 100 = 70.00. With no equipment the result is 100.
            EquipmentAvailabilityPercent = TotalEquipmentCount > 0
                ? Math.Round(((double)(TotalEquipmentCount - equipmentWithOpenTickets) / TotalEquipmentCount) * 100, 2)
                : 100.0;

            // MTTR & MTBF KPI calculations
            // MTTR = Sum of downtime / Total tickets downtime resolved
            var closedTicketsForMttr = tickets.Where(x => x.TicketStatus == "Closed" && x.WorkEndTime.HasValue).ToList();
            // Uses the same closed-with-end-time selection and zero clamping as
            // TotalBreakdownHours, but keeps the sum unrounded for the average.
            int totalDownTicketsCount = closedTicketsForMttr.Count;
            double totalDownHours = closedTicketsForMttr.Sum(x =>
            {
                var duration = (x.WorkEndTime.Value - x.CreatedAt).TotalHours;
                return duration > 0 ? duration : 0;
            });

            // Example: three closed tickets totaling 9 hours give 3.00; with no closed tickets
            // MTTR is 0.
            MTTRHours = totalDownTicketsCount > 0 ? Math.Round(totalDownHours / totalDownTicketsCount, 2) : 0.0;

            // MTBF = (Total Available Equipment Operating Period - Total Down Hours) / Total Down Tickets
            DateTime endWindow = ToDate ?? DateTime.Now;
            // The window start falls back to the date of the earliest filtered ticket, or to 30
            // days before the end if there are no tickets. The end falls back to the current time.
            DateTime startWindow = FromDate ?? (tickets.Any() ? tickets.Min(x => x.CreatedAt).Date : endWindow.AddDays(-30));
            double periodHours = (endWindow - startWindow).TotalHours;
            // Example: a 10-day window (240 hours) across 5 equipment gives 1200 operating hours;
            // subtracting 20 down hours leaves 1180.
            double totalOperatingHours = TotalEquipmentCount * periodHours;
            double netOperatingHours = totalOperatingHours - totalDownHours;

            // Continuing the example, 4 closed tickets give 1180 / 4 = 295.00; with no closed
            // tickets MTBF equals the net operating hours.
            MTBFHours = totalDownTicketsCount > 0 ? Math.Round(netOperatingHours / totalDownTicketsCount, 2) : Math.Round(netOperatingHours, 2);

            // Requests a re-render through the renderer's dispatcher so the new KPI values and
            // option lists are shown.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Resets the date, lab, department and equipment selections and reloads, so the dropdown
        /// options and KPIs drop those filters.
        /// </summary>
        private async Task ClearFilters()
        {
            FromDate = null;
            ToDate = null;
            SelectedLab = null;
            SelectedDepartment = null;
            SelectedEquipment = null;
            await LoadDashboardData();
        }

        /// <summary>
        /// Builds the tree by hand: a page title, then a stack holding the filter card and the KPI
        /// panel. Each helper call sits in its own region, so its sequence numbers, which restart
        /// at 0, cannot collide with the caller's.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "MTBF Analytical")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddComponentParameter(4, "Gap", "24");
            builder.AddComponentParameter(5, "Style", "width: 100%;");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenRegion(7);
                BuildFilterCard(stack);
                stack.CloseRegion();

                stack.OpenRegion(8);
                BuildKpiPanel(stack);
                stack.CloseRegion();

                // The hover rule targets the kpi-card class that BuildKpiColumn puts on each KPI
                // card.
                stack.AddMarkupContent(9,
                    "<style>\n" +
                    "    /* Clean CSS styles for cross-browser visual rendering enhancements */\n" +
                    "    .kpi-card:hover {\n" +
                    "        transform: translateY(-2px);\n" +
                    "        box-shadow: 0 12px 20px -5px rgba(0, 0, 0, 0.05) !important;\n" +
                    "        border-color: #CBD5E1 !important;\n" +
                    "    }\n" +
                    "</style>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a row with a wide column of four filter fields and a narrow column holding the
        /// Clear button, taking 10 and 2 of the 12 grid units on medium screens.
        /// </summary>
        private void BuildFilterCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "Style", "padding: 24px; border-radius: 12px; box-shadow: 0 4px 20px rgba(0,0,0,0.05); border: none;");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenRow>(3);
                card.AddComponentParameter(4, "Gap", "16px");
                card.AddComponentParameter(5, "AlignItems", Radzen.AlignItems.Center);
                card.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(7);
                    row.AddComponentParameter(8, "Size", 12);
                    row.AddComponentParameter(9, "SizeMD", 10);
                    row.AddAttribute(10, "ChildContent", (RenderFragment)(filters =>
                    {
                        filters.OpenComponent<RadzenRow>(11);
                        filters.AddComponentParameter(12, "Gap", "16px");
                        filters.AddAttribute(13, "ChildContent", (RenderFragment)(fields =>
                        {
                            // Each filter gets its own region number, which lets BuildFilterColumn
                            // reuse the same internal sequence numbers on every call. The getter
                            // lambdas act as ValueExpression and the setter lambdas as
                            // ValueChanged, mirroring @bind-Value.
                            BuildFilterColumn(fields, 14, "From Date",
                                picker => BuildDatePicker(picker, FromDate, value => FromDate = value, () => FromDate));
                            BuildFilterColumn(fields, 15, "To Date",
                                picker => BuildDatePicker(picker, ToDate, value => ToDate = value, () => ToDate));
                            BuildFilterColumn(fields, 16, "Lab Name",
                                dropDown => BuildDropDown(dropDown, Labs, "Select Lab", SelectedLab, value => SelectedLab = value, () => SelectedLab));
                            BuildFilterColumn(fields, 17, "Equipment",
                                dropDown => BuildDropDown(dropDown, Equipments, "Equipment", SelectedEquipment, value => SelectedEquipment = value, () => SelectedEquipment));
                        }));
                        filters.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(18);
                    row.AddComponentParameter(19, "Size", 12);
                    row.AddComponentParameter(20, "SizeMD", 2);
                    row.AddComponentParameter(21, "Style", "display: flex; align-items: center; justify-content: flex-end;");
                    row.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenButton>(23);
                        buttonColumn.AddComponentParameter(24, "Text", "Clear");
                        buttonColumn.AddComponentParameter(25, "Icon", "clear_all");
                        buttonColumn.AddComponentParameter(26, "ButtonStyle", Radzen.ButtonStyle.Light);
                        buttonColumn.AddComponentParameter(27, "Style", "width:100%; color: #4B5563; font-weight: 600; border: 1px solid #E5E7EB; height: 42px; margin-top: 6px;");
                        // Passing this as the receiver makes the component re-render after the
                        // click handler completes.
                        buttonColumn.AddComponentParameter(28, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ClearFilters()));
                        buttonColumn.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a field fragment in a labeled form field inside a column three units wide on
        /// medium screens, so four filters fill the row. The caller's region number scopes the
        /// sequence numbers 0 to 7 used here.
        /// </summary>
        private void BuildFilterColumn(RenderTreeBuilder builder, int region, string label, RenderFragment field)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", 12);
            builder.AddComponentParameter(2, "SizeMD", 3);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenFormField>(4);
                column.AddComponentParameter(5, "Text", label);
                column.AddComponentParameter(6, "Style", "width:100%");
                column.AddAttribute(7, "ChildContent", field);
                column.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wires a nullable date picker for two-way binding: ValueChanged stores the chosen date in
        /// the property, and Change starts LoadDashboardData. The reload ignores the callback
        /// argument and reads the property instead.
        /// </summary>
        private void BuildDatePicker(RenderTreeBuilder builder, DateTime? value, Action<DateTime?> valueChanged, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddComponentParameter(1, "Style", "width:100%");
            // Day-first display format; the bound value stays a DateTime.
            builder.AddComponentParameter(2, "DateFormat", "dd/MM/yyyy");
            builder.AddComponentParameter(3, "Change", EventCallback.Factory.Create<DateTime?>(this, _ => LoadDashboardData()));
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same binding pattern as BuildDatePicker for a string dropdown. Data is passed as a
        /// non-generic IEnumerable, and the items are plain strings that serve as both the shown
        /// text and the selected value.
        /// </summary>
        private void BuildDropDown(RenderTreeBuilder builder, IEnumerable<string> data, string placeholder, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", (IEnumerable)data);
            builder.AddComponentParameter(2, "Placeholder", placeholder);
            builder.AddComponentParameter(3, "Style", "width:100%");
            // The Change argument is discarded; the reload reads the property that ValueChanged
            // set.
            builder.AddComponentParameter(4, "Change", EventCallback.Factory.Create<object>(this, _ => LoadDashboardData()));
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one full-width card with a header strip and a row of six KPI cards. Each card is
        /// built by BuildKpiColumn in its own region from the properties that LoadDashboardData
        /// set.
        /// </summary>
        private void BuildKpiPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(2);
                row.AddComponentParameter(3, "Size", 12);
                row.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenCard>(5);
                    column.AddComponentParameter(6, "Style", "padding: 32px; border-radius: 16px; box-shadow: 0 10px 30px -5px rgba(0,0,0,0.05); border: 1px solid #E5E7EB; background: #FFFFFF; min-height: 500px; display: flex; flex-direction: column; justify-content: space-between;");
                    column.AddAttribute(7, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenElement(8, "div");
                        card.AddAttribute(9, "style", "display: flex; justify-content: space-between; align-items: center; padding-bottom: 24px; border-bottom: 1px solid #F3F4F6; margin-bottom: 32px;");
                        card.OpenElement(10, "div");
                        card.OpenElement(11, "div");
                        card.AddAttribute(12, "style", "display: flex; align-items: center; gap: 8px; margin-bottom: 4px;");
                        card.AddMarkupContent(13, "<span style=\"width: 4px; height: 18px; background: #2563EB; border-radius: 2px; display: inline-block;\"></span>");
                        card.OpenComponent<RadzenText>(14);
                        card.AddComponentParameter(15, "Text", "MTBF KPI Metrics");
                        card.AddComponentParameter(16, "TextStyle", Radzen.Blazor.TextStyle.H5);
                        card.AddComponentParameter(17, "Style", "font-weight: 800; color: #111827; margin: 0; font-size: 1.5rem; letter-spacing: -0.025em;");
                        card.CloseComponent();
                        card.CloseElement();
                        card.OpenComponent<RadzenText>(18);
                        card.AddComponentParameter(19, "Text", "Real-time equipment reliability indicators and operational metrics tracker.");
                        card.AddComponentParameter(20, "TextStyle", Radzen.Blazor.TextStyle.Body2);
                        card.AddComponentParameter(21, "Style", "color: #4B5563; margin: 0; padding-left: 12px;");
                        card.CloseComponent();
                        card.CloseElement();
                        card.AddMarkupContent(22, "<div style=\"background: #F3F4F6; padding: 6px 14px; border-radius: 20px; font-size: 0.8rem; font-weight: 600; color: #374151; display: flex; align-items: center; gap: 6px;\"><span style=\"width: 6px; height: 6px; background: #10B981; border-radius: 50%;\"></span> Live Overview\n                </div>");
                        card.CloseElement();

                        card.OpenComponent<RadzenRow>(23);
                        card.AddComponentParameter(24, "Gap", "24");
                        card.AddComponentParameter(25, "Style", "flex-grow: 1; align-content: center;");
                        card.AddAttribute(26, "ChildContent", (RenderFragment)(kpis =>
                        {
                            kpis.OpenRegion(27);
                            // The counts are passed as ints and rendered with default formatting.
                            // MTTR and MTBF below are passed as strings formatted with N2, which
                            // gives group separators and two decimals.
                            BuildKpiColumn(kpis, "#F8FAFC", "#E2E8F0", "#EFF6FF", "#DBEAFE", "precision_manufacturing", "#2563EB",
                                "No of Equipment", "#64748B", "#0F172A", "2.5rem", TotalEquipmentCount, null);
                            kpis.CloseRegion();

                            kpis.OpenRegion(28);
                            BuildKpiColumn(kpis, "#F8FAFC", "#E2E8F0", "#F0FDF4", "#DCFCE7", "confirmation_number", "#16A34A",
                                "No of Ticket", "#64748B", "#0F172A", "2.5rem", TotalTickets, null);
                            kpis.CloseRegion();

                            kpis.OpenRegion(29);
                            BuildKpiColumn(kpis, "#FFFDFD", "#FEE2E2", "#FEF2F2", "#FEE2E2", "timer_off", "#DC2626",
                                "Downtime Hours", "#991B1B", "#991B1B", "2.5rem", TotalBreakdownHours,
                                "<span style=\"font-size: 1.1rem; font-weight: 600; margin-left: 6px; color: #F87171; vertical-align: middle;\">HRS</span>");
                            kpis.CloseRegion();

                            kpis.OpenRegion(30);
                            BuildKpiColumn(kpis, "#FAFAFF", "#E0F2FE", "#F0F9FF", "#E0F2FE", "trending_up", "#0284C7",
                                "Equipment Uptime", "#0369A1", "#0369A1", "2.5rem", EquipmentAvailabilityPercent,
                                "<span style=\"font-size: 1.1rem; font-weight: 600; margin-left: 4px; color: #38BDF8; vertical-align: middle;\">%</span>");
                            kpis.CloseRegion();

                            kpis.OpenRegion(31);
                            BuildKpiColumn(kpis, "#FAF5FF", "#E9D5FF", "#F3E8FF", "#E9D5FF", "build", "#7C3AED",
                                "MTTR Performance", "#6B21A8", "#6B21A8", "1.5rem", $"{MTTRHours:N2} ",
                                "<span style=\"font-size: 1.0rem; font-weight: 600; margin-left: 4px; color: #A855F7; vertical-align: middle;\">Hrs</span>");
                            kpis.CloseRegion();

                            kpis.OpenRegion(32);
                            BuildKpiColumn(kpis, "#F0FDFA", "#CCFBF1", "#E6FFFA", "#CCFBF1", "analytics", "#0D9488",
                                "MTBF Performance", "#0F766E", "#0F766E", "1.5rem", $"{MTBFHours:N2} ",
                                "<span style=\"font-size: 1.0rem; font-weight: 600; margin-left: 4px; color: #2DD4BF; vertical-align: middle;\">Hrs</span>");
                            kpis.CloseRegion();
                        }));
                        card.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one KPI card: an icon box beside a title over the value, with the colors and
        /// value font size supplied by the caller. The column is full width on small screens, half
        /// on medium and a third on large, so six cards make two rows of three.
        /// </summary>
        private void BuildKpiColumn(RenderTreeBuilder builder, string gradientEnd, string borderColor, string iconBackground, string iconBorder,
            string icon, string iconColor, string title, string titleColor, string valueColor, string valueFontSize, object value, string unitMarkup)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", 12);
            builder.AddComponentParameter(2, "SizeMD", 6);
            builder.AddComponentParameter(3, "SizeLG", 4);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenElement(5, "div");
                column.AddAttribute(6, "class", "kpi-card");
                column.AddAttribute(7, "style", $"display: flex; align-items: center; gap: 24px; padding: 24px; background: linear-gradient(135deg, #FFFFFF 0%, {gradientEnd} 100%); border: 1px solid {borderColor}; border-radius: 12px; transition: all 0.2s ease-in-out; box-shadow: 0 2px 4px rgba(0,0,0,0.01);");

                column.OpenElement(8, "div");
                column.AddAttribute(9, "style", $"background: {iconBackground}; padding: 20px; border-radius: 12px; display: flex; align-items: center; justify-content: center; border: 1px solid {iconBorder};");
                column.OpenComponent<RadzenIcon>(10);
                column.AddComponentParameter(11, "Icon", icon);
                column.AddComponentParameter(12, "Style", $"font-size: 38px; color: {iconColor}; width: 38px; height: 38px;");
                column.CloseComponent();
                column.CloseElement();

                column.OpenElement(13, "div");
                column.AddAttribute(14, "style", "flex-grow: 1;");
                column.OpenComponent<RadzenText>(15);
                column.AddComponentParameter(16, "Text", title);
                column.AddComponentParameter(17, "TextStyle", Radzen.Blazor.TextStyle.Caption);
                column.AddComponentParameter(18, "Style", $"color: {titleColor}; font-weight: 700; text-transform: uppercase; letter-spacing: 0.05em; margin: 0;");
                column.CloseComponent();
                column.OpenElement(19, "h2");
                column.AddAttribute(20, "style", $"margin: 4px 0 0 0; font-weight: 800; color: {valueColor}; font-size: {valueFontSize}; line-height: 1; letter-spacing: -0.03em;");
                // AddContent renders the object as text, so ints, doubles and preformatted strings
                // all work. unitMarkup is inserted as raw HTML after the value and skipped when
                // null.
                column.AddContent(21, value);
                if (unitMarkup != null)
                {
                    column.AddMarkupContent(22, unitMarkup);
                }
                column.CloseElement();
                column.CloseElement();

                column.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
