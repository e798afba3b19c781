/*
 * Tests that the MIS report page, once a date range is applied, counts each module's records
 * within it and groups its charts by the seeded categories. The class fixture seeds tickets,
 * inventory usage, equipment, work logs, PR/PO records, audit actions and projects through the
 * app's own services, mostly with dates inside or outside March 2025. The test constructor
 * registers those same service instances in bUnit's container and stubs the chart JS call with a
 * fixed size. The test waits for the default load to finish, sets both date pickers, presses Apply
 * and compares every KPI tile, in order, with the expected label and value.
 */
using BriviTro.Components.Pages;
using BriviTro.Models.AOL_AuditActions;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.AOL_Project;
using BriviTro.Models.LANRAVEX_PRPO;
using BriviTro.Models.LANRAVEX_TICKET;
using BriviTro.Models.LANRAVEX_WORK;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class MISReportTests : BunitContext, IClassFixture<MISReportTests.Factory>
{
    // March 2025 is the chosen period: in each module two or three records inside it and one outside.
    public class Factory : AppFactory
    {
        /// <summary>
        /// Each Create call is awaited with Wait, since the constructor cannot be async and every
        /// record must be stored before any test runs.
        /// </summary>
        public Factory() : base("misreport")
        {
            using var scope = Services.CreateScope();
            var sp = scope.ServiceProvider;
            var tickets = sp.GetRequiredService<AOL_TICKETService>();
            // TKT-1 runs from 10:00 to 12:30, so it contributes 2.5 man hours.
            tickets.CreateTicket(new Ticket { TicketNumber = "TKT-1", CreatedAt = new DateTime(2025, 3, 5, 10, 0, 0), TicketStatus = "Closed", WorkType = "Breakdown", Priority = "High", EquipmentId = "EQ-1",
                                              WorkStartTime = new DateTime(2025, 3, 5, 10, 0, 0), WorkEndTime = new DateTime(2025, 3, 5, 12, 30, 0) }).Wait();
            // TKT-2 is created at 18:00 on 31 March, so counting it shows the end date covers the
            // whole last day. TKT-3, on 1 April, falls outside.
            tickets.CreateTicket(new Ticket { TicketNumber = "TKT-2", CreatedAt = new DateTime(2025, 3, 31, 18, 0, 0), TicketStatus = "Open", WorkType = "Breakdown", Priority = "Low", EquipmentId = "EQ-1" }).Wait();
            tickets.CreateTicket(new Ticket { TicketNumber = "TKT-3", CreatedAt = new DateTime(2025, 4, 1, 9, 0, 0), TicketStatus = "Open", WorkType = "Utility", Priority = "High", EquipmentId = "EQ-2" }).Wait();

            var inventory = sp.GetRequiredService<AOL_InventoryService>();
            // Only the March usage counts toward spares, 2 x 50 = 100. The April row of 999 must
            // stay out.
            inventory.CreateInventoryUsage(new InventoryUsage { ItemCode = "BRG-6204", UsageDate = new DateTime(2025, 3, 5), QuantityUsed = 2, UnitCost = 50, ReferenceDocNo = "TKT-1" }).Wait();
            inventory.CreateInventoryUsage(new InventoryUsage { ItemCode = "FAN-01", UsageDate = new DateTime(2025, 4, 1), QuantityUsed = 1, UnitCost = 999, ReferenceDocNo = "TKT-3" }).Wait();

            var equipment = sp.GetRequiredService<LANRAVEX_EQUIPMENT_MASTERService>();
            // EQ-1's monthly due date lies 30 days ahead, so it is never overdue. EQ-2's weekly
            // date in February falls outside the period, and its 2020 yearly due date is past.
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-1", PmorCalibrationRequired = "PM", Priority = "High", PmorCalibrationType = "Internal",
                                                                  MonthlyCalibrationDate = new DateTime(2025, 3, 10), MonthlyCalibrationDue = DateTime.Today.AddDays(30) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-2", PmorCalibrationRequired = "Calibration", Priority = "Low", PmorCalibrationType = "External",
                                                                  YearlyCalibrationDate = new DateTime(2025, 3, 20), WeeklyCalibrationDate = new DateTime(2025, 2, 1), YearlyCalibrationDue = new DateTime(2020, 1, 1) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-3", PmorCalibrationRequired = "PM", Priority = "High", WeeklyCalibrationDue = new DateTime(2020, 1, 1) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-4" }).Wait();

            var work = sp.GetRequiredService<AOL_WORKService>();
            // Three work logs fall in March, one per category. The May QMS entry must not count,
            // so QMS shows 0.
            foreach (var (day, category) in new[] { (new DateTime(2025, 3, 2), "R&M"), (new DateTime(2025, 3, 15), "Kaizen"), (new DateTime(2025, 3, 20), "Calibration"), (new DateTime(2025, 5, 1), "QMS") })
                work.CreateWorkLog(new WorkLog { WorkDoneDate = day, WorkCategory = category }).Wait();

            // The first day of the current month. PO dates are set relative to it because the
            // spend tiles go by the real calendar, not by the chosen range.
            var thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var prpo = sp.GetRequiredService<AOL_PRPOService>();
            prpo.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR-1", Prdate = new DateTime(2025, 3, 3), Ponumber = "PO-1", TotalValueWithTax = 1000, Podate = thisMonth.AddMonths(-1) }).Wait();
            // PR-2 has no PO number or date, which makes it the pending PO.
            prpo.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR-2", Prdate = new DateTime(2025, 3, 4), TotalValueWithTax = 500 }).Wait();
            prpo.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR-3", Prdate = new DateTime(2025, 6, 1), Ponumber = "PO-3", TotalValueWithTax = 300, Podate = DateTime.Today }).Wait();

            var safety = sp.GetRequiredService<AOL_AuditActionsService>();
            // Both March actions share a past due date, yet only one is expected as overdue, so a
            // closed action is not counted as overdue.
            safety.CreateAuditAction(new AuditAction { Id = 1, ActionDate = new DateTime(2025, 3, 6), ActionStatus = "Open", ClosureDueDate = new DateTime(2020, 1, 1) }).Wait();
            safety.CreateAuditAction(new AuditAction { Id = 2, ActionDate = new DateTime(2025, 3, 7), ActionStatus = "Closed", ClosureDueDate = new DateTime(2020, 1, 1) }).Wait();
            safety.CreateAuditAction(new AuditAction { Id = 3, ActionDate = new DateTime(2025, 7, 1), ActionStatus = "Open" }).Wait();

            var projects = sp.GetRequiredService<AOL_ProjectService>();
            projects.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-1", ProjectTitle = "Chiller upgrade", CreatedAt = new DateTime(2025, 3, 8), ProjectStatus = "Completed", ActualBudget = 2000 }).Wait();
            projects.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-2", ProjectTitle = "New AHU", CreatedAt = new DateTime(2025, 3, 9), ProjectStatus = "Pending", ActualBudget = 500 }).Wait();
            projects.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-3", ProjectTitle = "Roof", CreatedAt = new DateTime(2025, 8, 1), ProjectStatus = "Pending", ActualBudget = 9000 }).Wait();
            // today's project: the only one in the default last 30 days, so the first load's end can be seen
            projects.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-4", ProjectTitle = "Today", CreatedAt = DateTime.Today, ProjectStatus = "Pending" }).Wait();
        }
    }

    /// <summary>
    /// Created from the fixture per test instance and holds the services registered below. It is
    /// never disposed in this class.
    /// </summary>
    private readonly IServiceScope scope;

    public MISReportTests(Factory factory)
    {
        scope = factory.Services.CreateScope();
        // Each service is registered as the exact instance from the fixture scope, so the page
        // reads the data the factory seeded.
        foreach (var type in new[] { typeof(AOL_TICKETService), typeof(AOL_InventoryService), typeof(LANRAVEX_EQUIPMENT_MASTERService), typeof(AOL_WORKService),
                                     typeof(AOL_PRPOService), typeof(AOL_AuditActionsService), typeof(AOL_ProjectService) })
            Services.AddSingleton(type, scope.ServiceProvider.GetRequiredService(type));
        Services.AddRadzenComponents();
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The charts ask JS for their size. Answering every createChart call with a 600 x 300
        // rectangle lets them render their content in bUnit.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new Radzen.Blazor.Rendering.Rect { Width = 600, Height = 300 });
    }

    [Fact]
    public async Task ReportForChosenDatesCountsEachModulesRecordsInThem()
    {
        var page = Render<MISReport>();
        // P-4 is the only project in the default last 30 days. Waiting for Total Projects to read
        // 1 ensures the first load has finished before the dates change, so it cannot overwrite
        // the March figures.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".mis-kpi"), k => k.TextContent.Contains("Total Projects") && k.QuerySelector(".mis-value").TextContent == "1"));
        var pickers = page.FindComponents<RadzenDatePicker<DateTime?>>();
        // The date pickers' ValueChanged callbacks are invoked on the renderer's dispatcher, the
        // same path a user's pick would take.
        await page.InvokeAsync(() => pickers[0].Instance.ValueChanged.InvokeAsync(new DateTime(2025, 3, 1)));
        await page.InvokeAsync(() => pickers[1].Instance.ValueChanged.InvokeAsync(new DateTime(2025, 3, 31)));
        page.Find("button:contains('Apply')").Click();

        // Assert.Equal compares the sequences in order, so tiles with repeated labels such as
        // "Open" are told apart by their position within each module.
        page.WaitForAssertion(() => Assert.Equal(new[]
        {
            // tickets: TKT-1 closed (2.5 h, spares 2 x 50), TKT-2 open on the last day; one of four equipment under a ticket
            "Total Tickets=2", "Open=1", "Closed=1", "Spares Cost=100.00", "Man Hours=2.50", "Equipment Availability %=75",
            // PM done in March on EQ-1, calibration on EQ-2; one due date of each passed; 2 done of 4 planned
            "Total Equipment=4", "PM Completed=1", "Calibration Completed=1", "PM Overdue=1", "Calibration Overdue=1", "Achievement %=50.0",
            "Total Work=3", "Routine Maintenance=1", "Improvements=0", "PM / Calibration=1", "Kaizen=1", "QMS=0",
            // spend by PO date: PO-1 last month, PO-3 this month (its PR is outside March)
            "Total PR/PO=2", "PO Pending=1", "PO Released=1", "Budget Used=1,000.00", "Last Month Spend=1,000.00", "This Month Spend=300.00",
            "Total Audits=2", "Open=1", "Closed=1", "Overdue=1",
            "Total Projects=2", "Ongoing=1", "Completed=1", "Budget Used=2,500.00",
        }, page.FindAll(".mis-kpi").Select(k => $"{k.QuerySelector(".mis-label").TextContent}={k.QuerySelector(".mis-value").TextContent}")));

        // Charts are checked by position: ticket work types, two priority breakdowns and
        // calibration type, in that order. Leaving out "Utility" proves the April ticket is
        // excluded.
        var charts = page.FindAll(".mis-chart").Select(c => c.TextContent).ToArray();
        Assert.Contains("Breakdown", charts[0]);
        Assert.DoesNotContain("Utility", charts[0]);
        Assert.Contains("High", charts[1]); Assert.Contains("Low", charts[1]);
        Assert.Contains("High", charts[2]); Assert.Contains("Low", charts[2]);
        Assert.Contains("Internal", charts[3]); Assert.Contains("External", charts[3]);
    }
}
