/*
 * Checks the ticket, work, PM and About Us pages with bUnit and a web application factory, over
 * records seeded once for the test class. Each test first sends an unauthenticated HTTP request to
 * confirm that the route exists and redirects to sign-in. It then renders the page and reads its
 * KPI tiles and chart series as "label=value" strings. The constructor resolves the data services
 * from one factory scope and registers those same instances in the bUnit container, so rendered
 * pages read the seeded records.
 */
using System.Net;
using BriviTro.Components.Pages;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using BriviTro.Models.LANRAVEX_TICKET;
using BriviTro.Models.LANRAVEX_WORK;
using BriviTro.Services;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

// The pages the dashboard tiles and the About Us menu item open, over the records made here.
public class AnalyticsTests : BunitContext, IClassFixture<AnalyticsTests.Factory>
{
    public class Factory : AppFactory
    {
        public Factory() : base("analytics")
        {
            // Each Create call is waited on, so all records exist before any test runs.
            using var scope = Services.CreateScope();
            var sp = scope.ServiceProvider;
            var tickets = sp.GetRequiredService<AOL_TICKETService>();
            // Seven tickets give these counts: by status, Open 2, Assigned 1, On Hold 1 and Closed
            // 3; by work type, Break Down 5 and New Installation 2; by priority, High 5 and Low 2.
            // These are the counts the ticket test expects.
            foreach (var (status, workType, priority) in new[] { ("Open", "Break Down", "High"), ("Open", "Break Down", "Low"), ("Assigned", "New Installation", "High"),
                                                                 ("On Hold", "Break Down", "High"), ("Closed", "Break Down", "Low"), ("Closed", "New Installation", "High"), ("Closed", "Break Down", "High") })
                tickets.CreateTicket(new Ticket { TicketNumber = $"TKT-{status}-{workType}-{priority}", CreatedAt = DateTime.Today, TicketStatus = status, WorkType = workType, Priority = priority }).Wait();

            var work = sp.GetRequiredService<AOL_WORKService>();
            // Three logs give In Progress 1, Completed 2, R&M 2 and Kaizen 1, with two logs by one
            // user against one by the other.
            foreach (var (category, status, user) in new[] { ("R&M", "Completed", "Asha Patel"), ("R&M", "In Progress", "Priya Raman"), ("Kaizen", "Completed", "Asha Patel") })
                work.CreateWorkLog(new WorkLog { WorkCategory = category, WorkStatus = status, UpdatedBy = user }).Wait();

            // due dates and done dates around today, as the equipment lists' dueType filters read them
            var today = DateTime.Today;
            var equipment = sp.GetRequiredService<LANRAVEX_EQUIPMENT_MASTERService>();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-1", PmorCalibrationRequired = "PM", MonthlyCalibrationDue = today, MonthlyCalibrationDate = today.AddDays(-10) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-2", PmorCalibrationRequired = "Calibration", YearlyCalibrationDue = today.AddDays(-5) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-3", PmorCalibrationRequired = "PM", WeeklyCalibrationDue = today.AddDays(-1), WeeklyCalibrationDate = today.AddDays(-60) }).Wait();
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-4", PmorCalibrationRequired = "Calibration", YearlyCalibrationDue = today.AddDays(30), YearlyCalibrationDate = today.AddDays(-3) }).Wait();
            // EQ-5 has no type and no dates, and it appears in none of the counts the PM test
            // expects.
            equipment.CreateEquipmentMaster(new EquipmentMaster { EquipmentNumber = "EQ-5" }).Wait();

            var checklists = sp.GetRequiredService<AOL_MASTER_CHECKLISTService>();
            var master = new ChecklistMaster { ChecklistNumber = "CL-01", ChecklistName = "Chiller PM" };
            // One master and one equipment link are shared by all four executions, which give
            // Pending 1, Approved 2 and Rejected 1.
            var link = new ChecklistMasterEquipment { ChecklistMaster = master, EquipmentCode = "EQ-1" };
            foreach (var status in new[] { "Pending", "Approved", "Approved", "Rejected" })
                checklists.CreateChecklistExecution(new ChecklistExecution { ChecklistMaster = master, ChecklistMasterEquipment = link, ApprovalStatus = status }).Wait();
        }
    }

    private readonly Factory factory;
    private readonly IServiceScope scope;

    public AnalyticsTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // The scope field keeps that scope referenced for the test's lifetime, while its instances
        // serve every rendered page.
        foreach (var type in new[] { typeof(AOL_TICKETService), typeof(AOL_WORKService), typeof(LANRAVEX_EQUIPMENT_MASTERService), typeof(AOL_MASTER_CHECKLISTService), typeof(LoadingService) })
            Services.AddSingleton(type, scope.ServiceProvider.GetRequiredService(type));
        Services.AddRadzenComponents();
        // Loose mode lets unplanned JS calls return defaults. Radzen.createChart is answered with
        // a 600 by 300 rectangle so the charts render their series.
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new Radzen.Blazor.Rendering.Rect { Width = 600, Height = 300 });
    }

    // the program's router has the page, behind sign-in (a path it does not know answers 404)
    private async Task AssertRoutedBehindSignIn(string path)
    {
        // Redirects are not followed, so the redirect to sign-in stays visible in the response.
        var response = await factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }).GetAsync(path);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("/Account/Login?redirectUri=", response.Headers.Location.PathAndQuery);
    }

    /// <summary>
    /// Each .mis-kpi element becomes "label=value", in page order.
    /// </summary>
    private static string[] Kpis(IRenderedComponent<IComponent> page) =>
        page.FindAll(".mis-kpi").Select(k => $"{k.QuerySelector(".mis-label").TextContent}={k.QuerySelector(".mis-value").TextContent}").ToArray();

    /// <summary>
    /// Returns one array per column series on the page, with each point written as
    /// "category=value".
    /// </summary>
    private static string[][] Charts(IRenderedComponent<IComponent> page) =>
        page.FindComponents<RadzenColumnSeries<MISReport.ChartData>>().Select(c => c.Instance.Data.Select(d => $"{d.Category}={d.Value}").ToArray()).ToArray();

    [Fact]
    public async Task TicketAnalyticalCountsAllTicketsByStatusWorkTypeAndPriority()
    {
        await AssertRoutedBehindSignIn("/ticket-analytical");
        var page = Render<TicketAnalytical>();

        // WaitForAssertion retries until the page's data load has rendered. Rejected=0 shows that
        // a status tile with no matching ticket still appears.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Open=2", "Assigned=1", "On Hold=1", "Rejected=0", "Closed=3" }, Kpis(page)));
        Assert.Equal(new[] { new[] { "Break Down=5", "New Installation=2" }, new[] { "High=5", "Low=2" } }, Charts(page));
    }

    [Fact]
    public async Task WorkAnalyticalCountsAllWorkLogsByStatusCategoryAndUser()
    {
        await AssertRoutedBehindSignIn("/work-analytical");
        var page = Render<WorkAnalytical>();

        page.WaitForAssertion(() => Assert.Equal(new[] { "In Progress=1", "Completed=2" }, Kpis(page)));
        // The category series comes first and the user series second, each listing its points in
        // order.
        Assert.Equal(new[] { new[] { "R&M=2", "Kaizen=1" }, new[] { "Asha Patel=2", "Priya Raman=1" } }, Charts(page));
    }

    [Fact]
    public async Task PMAnalyticsCountsEquipmentByTheListsRulesAndExecutionsByStatusThenHidesTheOverlay()
    {
        await AssertRoutedBehindSignIn("/pm-analytics");
        var loading = Services.GetRequiredService<LoadingService>();
        loading.Show(); // as the dashboard's PM/Calibration tile does before it navigates

        var page = Render<PMAnalytics>();

        // PM due EQ-1 (today), EQ-3; calibration due EQ-2; overdue EQ-2, EQ-3; done in the last 30 days: PM EQ-1, calibration EQ-4
        page.WaitForAssertion(() => Assert.Equal(new[] { "PM Due=2", "Calibration Due=1", "Overdue=2", "PM Completed=1", "Calibration Completed=1",
                                                         "Pending=1", "Approved=2", "Rejected=1" }, Kpis(page)));
        // The overlay shown above must be hidden once the page has loaded its data.
        Assert.False(loading.IsLoading);
    }

    [Fact]
    public async Task AboutUsNamesTheProgramAndTheDepartment()
    {
        await AssertRoutedBehindSignIn("/about-us");
        var page = Render<AboutUs>();

        Assert.Contains("Bradavel TRAC", page.Markup);
        Assert.Contains("Engineering Service Department", page.Markup);
    }
}
