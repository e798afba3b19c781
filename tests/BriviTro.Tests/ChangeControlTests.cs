/*
 * Tests the change-control pages, their export endpoints and the data service against one seeded
 * app. The nested Factory seeds users, four CCF masters and three actions once, and xUnit shares
 * it across every test in the class. Each test instance opens a scope on the factory and registers
 * that scope's CCF context and user service as instances in its own bUnit container, so rendered
 * pages and the test's `Service` read and write the same rows. Because the seed is shared, tests
 * that add rows remove them again, which keeps counts such as the home page's total at four.
 * Dispose releases the scope.
 */
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOLCCF;
using BriviTro.Models.LANRAVEX_Azure_User;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

/// <summary>
/// Deriving from BunitContext makes each test instance its own render context with its own
/// Services, JSInterop and NavigationManager.
/// </summary>
public class ChangeControlTests : BunitContext, IClassFixture<ChangeControlTests.Factory>
{
    /// <summary>
    /// Evaluated once per test run, e.g. "CCF-2025-" when run in 2025, so seeded and expected
    /// numbers follow the current year.
    /// </summary>
    private static readonly string ThisYear = $"CCF-{DateTime.Now.Year}-";

    // Four CCFs: open and old (overdue, DQA Asha Patel), approved, closed, and this year's 007 under review (CFT Asha Patel) with two actions.
    public class Factory : AppFactory
    {
        public Factory() : base("ccf")
        {
            // Runs once for the whole class; a scope is needed to resolve the scoped contexts and
            // service.
            using var scope = Services.CreateScope();
            var users = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
            // The add form offers the first of these two users and not the second, which the
            // raising test checks.
            users.AzureAdUsers.Add(new AzureAdUser { DisplayName = "Ccf Engineer", UserPrincipalName = "ccf.engineer@test", Department = "Engineering & Maintenance" });
            users.AzureAdUsers.Add(new AzureAdUser { DisplayName = "Ccf Auditor", UserPrincipalName = "ccf.auditor@test", Department = "Quality Assurance" });
            users.SaveChanges();
            var service = scope.ServiceProvider.GetRequiredService<AOLCCFService>();
            // `.Wait()` blocks because a constructor cannot await. The home page and list count
            // this as the one overdue CCF, and it appears under the "assigned" filter.
            service.CreateChangeControlMaster(new ChangeControlMaster { CcfNumber = "CCF-2024-001", WorkflowStatus = "Open", CreatedDate = new DateTime(2024, 1, 10), ChangeReason = "Replace HVAC filters", DqaAssignedTo = "Asha Patel" }).Wait();
            service.CreateChangeControlMaster(new ChangeControlMaster { CcfNumber = "CCF-2024-002", WorkflowStatus = "Approved", CreatedDate = DateTime.Now }).Wait();
            service.CreateChangeControlMaster(new ChangeControlMaster { CcfNumber = "CCF-2024-003", WorkflowStatus = "Closed", CreatedDate = new DateTime(2024, 2, 1), DeptHeadAssignedTo = "Asha Patel" }).Wait();
            // As the highest number of the current year, 007 makes the next raised CCF 008.
            service.CreateChangeControlMaster(new ChangeControlMaster { CcfNumber = ThisYear + "007", WorkflowStatus = "Under Review", CreatedDate = DateTime.Now, ProjectName = "Cleanroom", CftAssignedTo = "Asha Patel" }).Wait();
            // Two actions belong to 007 and one to 2024-001, so the view and grid tests can check
            // that only a CCF's own actions are shown.
            service.CreateChangeControlAction(new ChangeControlAction { CcfNumber = ThisYear + "007", ActionDescription = "Update SOP", ResponsiblePerson = "Priya Raman", ActionStatus = "Pending" }).Wait();
            service.CreateChangeControlAction(new ChangeControlAction { CcfNumber = ThisYear + "007", ActionDescription = "Train operators", ActionStatus = "Pending" }).Wait();
            service.CreateChangeControlAction(new ChangeControlAction { CcfNumber = "CCF-2024-001", ActionDescription = "Order filters", ActionStatus = "Completed" }).Wait();
        }
    }

    private readonly Factory factory;
    private readonly IServiceScope scope;

    public ChangeControlTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // Registered as an instance, so the context is owned by the fixture scope rather than by
        // the bUnit container, and it is released in Dispose.
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOLCCFContext>());
        Services.AddScoped<AOLCCFService>();
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>());
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        // Loose mode returns default results for JS calls that were not set up, instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The signed-in name becomes a new CCF's InitiatorName, and the admin role is given to
        // every test.
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
    }

    /// <summary>
    /// Resolved from the bUnit container on each use; every instance shares the one registered
    /// context.
    /// </summary>
    private AOLCCFService Service => Services.GetRequiredService<AOLCCFService>();
    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    /// <summary>
    /// Blocks on the async call. It returns null when no row has the number and throws if two rows
    /// share it.
    /// </summary>
    private ChangeControlMaster Ccf(string number) => Service.GetChangeControlMasters().Result.SingleOrDefault(i => i.CcfNumber == number);

    /// <summary>
    /// Reads the trimmed text of one zero-based column from every Radzen data row. The index
    /// depends on each grid's column layout: 2 holds the CCF number in the masters grid.
    /// </summary>
    private static string[] Cells<T>(IRenderedComponent<T> page, int column) where T : IComponent =>
        page.FindAll("tr.rz-data-row").Select(r => r.QuerySelectorAll("td")[column].TextContent.Trim()).ToArray();

    private string[] CcfNumbers(string type)
    {
        // The URL is set before rendering so the page reads the `type` query when it initialises;
        // null gives the unfiltered list.
        Navigation.NavigateTo(type == null ? "/change-control-masters" : $"/change-control-masters?type={type}");
        // Sorted so the assertions do not depend on the grid's row order.
        return Cells(Render<ChangeControlMasters>(), 2).Order().ToArray();
    }

    // The form fills initiator, site and status; the number counts on from this year's highest. No field of the form is required.
    [Fact]
    public void RaiseTwoCcfsNumberedOnFromTheYearsHighest()
    {
        var first = Render<AddChangeControlMaster>();
        Assert.Contains("Ccf Engineer", first.Markup);
        Assert.DoesNotContain("Ccf Auditor", first.Markup);
        first.Find("input[placeholder='Project Name']").Change("Boiler upgrade");
        first.Find("form").Submit();
        // Submitting navigates to the CCF home page.
        Assert.EndsWith("/cc-f-home", Navigation.Uri);
        // A second, empty form still saves, which shows that no field is required.
        Render<AddChangeControlMaster>().Find("form").Submit();

        var raised = Ccf(ThisYear + "008");
        // Initiator comes from the signed-in user; site and status are form defaults.
        Assert.Equal(("Boiler upgrade", "Asha Patel", "Bengaluru", "Open"), (raised.ProjectName, raised.InitiatorName, raised.Site, raised.WorkflowStatus));
        Assert.Null(Ccf(ThisYear + "009").ProjectName);
        // Both rows are removed so the other tests still see exactly four CCFs.
        Service.DeleteChangeControlMaster(raised.Id).Wait();
        Service.DeleteChangeControlMaster(Ccf(ThisYear + "009").Id).Wait();
    }

    [Fact]
    public void CcfHomeCountsAndLinksToTheList()
    {
        var page = Render<CCFHome>();

        // From the seed: under review counts 2024-001 (Open) and 007 (Under Review); approved
        // counts 2024-002 (Approved) and 2024-003 (Closed); only the old open 2024-001 is overdue.
        foreach (var text in new[] { "TOTAL CCF (4)", "UNDER REVIEW (2)", "APPROVED (2)", "OVERDUE (1)", "Replace HVAC filters", ThisYear + "007" })
            Assert.Contains(text, page.Markup);
        // Each status card links to the list with its type in the query string.
        page.FindAll("button").First(b => b.TextContent.Contains("OVERDUE")).Click();
        Assert.EndsWith("/change-control-masters?type=overdue", Navigation.Uri);
    }

    [Fact]
    public void ListFiltersByType()
    {
        Assert.Equal(4, CcfNumbers(null).Length);
        // "review" takes the Open and Under Review rows, and "approved" takes the Approved and
        // Closed ones. "assigned" leaves out 2024-003 even though its DeptHeadAssignedTo holds the
        // signed-in name.
        Assert.Equal(new[] { "CCF-2024-001", ThisYear + "007" }, CcfNumbers("review"));
        Assert.Equal(new[] { "CCF-2024-002", "CCF-2024-003" }, CcfNumbers("approved"));
        Assert.Equal(new[] { "CCF-2024-001" }, CcfNumbers("overdue"));
        Assert.Equal(new[] { "CCF-2024-001", ThisYear + "007" }, CcfNumbers("assigned"));
    }

    [Fact]
    public async Task ListSearchDeleteAndExport()
    {
        // The search text sits only in DqaReviewComments, so a match shows that the search reaches
        // that column.
        var doomed = Service.CreateChangeControlMaster(new ChangeControlMaster { CcfNumber = "CCF-2024-099", ProjectName = "Delete me", DqaReviewComments = "Vendor audit pending" }).Result;
        // The dialog host must be rendered for the delete confirmation to appear.
        var dialog = Render<RadzenDialog>();
        var page = Render<ChangeControlMasters>();

        page.Find("input[aria-label='Search by all string columns']").Input("Vendor audit");
        Assert.Equal(new[] { "CCF-2024-099" }, Cells(page, 2));

        page.Find("input[aria-label='Search by all string columns']").Input("Cleanroom");
        Assert.Equal(new[] { ThisYear + "007" }, Cells(page, 2));

        // Export only navigates to an export URL, so the file is fetched over HTTP from the
        // factory's test server.
        page.Find(".rz-splitbutton button").Click();
        Assert.Contains("export/aolccf/changecontrolmasters/excel(fileName='ChangeControlMasters')", Navigation.Uri);
        using var workbook = new XLWorkbook(await factory.CreateClient().GetStreamAsync(new Uri(Navigation.Uri).PathAndQuery));
        // The sheet holds a header plus 007 alone, showing that the export carries the grid's
        // current search.
        Assert.Equal(new[] { "CcfNumber", ThisYear + "007" }, workbook.Worksheet(1).Column(2).CellsUsed().Select(c => c.GetString()));

        page.Find("input[aria-label='Search by all string columns']").Input("Delete me");
        page.Find("button.rz-danger").Click();
        // The primary button in the confirm dialog carries out the delete; the grid then updates
        // asynchronously, hence the wait.
        dialog.WaitForElement("button.rz-primary").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("tr.rz-data-row")));
        Assert.Null(Service.GetChangeControlMasterById(doomed.Id).Result);
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcel()
    {
        var client = factory.CreateClient();

        // The `$filter` is a C# lambda string, URL-escaped. Only 2024-003 is Closed, so the CSV
        // has a header plus one line.
        var masters = await client.GetStringAsync("/export/AOLCCF/changecontrolmasters/csv(fileName='CCF')?$filter=" + Uri.EscapeDataString("i => i.WorkflowStatus == \"Closed\""));
        // Without a filter, every action is exported.
        var actions = await client.GetStringAsync("/export/AOLCCF/changecontrolactions/csv(fileName='Actions')");
        var excel = await client.GetAsync("/export/AOLCCF/changecontrolactions/excel(fileName='Actions')");
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());

        Assert.Equal(2, masters.Trim().Split('\n').Length);
        Assert.Contains("CCF-2024-003", masters);
        Assert.Contains("Train operators", actions);
        Assert.Contains(workbook.Worksheet(1).CellsUsed(), c => c.GetString() == "Order filters");
    }

    // Choosing a review status stamps its time; Update saves and goes back to the list.
    [Fact]
    public void EditAndReviewACcf()
    {
        var id = Ccf("CCF-2024-001").Id;
        var page = Render<EditChangeControlMaster>(p => p.Add(x => x.Id, id));

        page.Find("textarea[placeholder='Review Comments']").Change("Fine by DQA");
        // Picks "Reviewed" from the dropdown labelled Review Status; the save then also stamps
        // DeptHeadReviewDatetime and LastUpdatedDate.
        page.FindAll(".rz-dropdown").First(d => d.TextContent.Contains("Review Status")).QuerySelectorAll("li").First(li => li.TextContent.Trim() == "Reviewed").Click();
        page.Find("form").Submit();

        var saved = Service.GetChangeControlMasterById(id).Result;
        Assert.Equal(("Fine by DQA", "Reviewed"), (saved.DqaReviewComments, saved.DeptHeadReviewStatus));
        Assert.NotNull(saved.DeptHeadReviewDatetime);
        Assert.NotNull(saved.LastUpdatedDate);
        Assert.EndsWith("/change-control-masters", Navigation.Uri);
    }

    // From the CCF page: Add Action (dialog, CCF number given), edit it by clicking its row, delete it.
    [Fact]
    public void AddEditAndDeleteActionsOfACcf()
    {
        var dialog = Render<RadzenDialog>();
        var page = Render<EditChangeControlMaster>(p => p.Add(x => x.Id, Ccf(ThisYear + "007").Id));
        // Column 0 of the CCF page's action grid holds the action description.
        string[] Actions() => Cells(page, 0);

        page.FindAll("button").First(b => b.TextContent.Contains("Add Action")).Click();
        dialog.WaitForElement("input[name='ActionDescription']").Change("Validate HEPA");
        dialog.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Validate HEPA", Actions()));

        // Clicking a row's first cell opens the edit dialog for that action.
        page.FindAll("tr.rz-data-row").First(r => r.TextContent.Contains("Validate HEPA")).QuerySelector("td").Click();
        dialog.WaitForElement("input[name='ActionDescription']").Change("Validate HEPA filters");
        dialog.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Validate HEPA filters", Actions()));

        // The renamed action still contains "Validate HEPA", so the same match finds its row for
        // deletion.
        page.FindAll("tr.rz-data-row").First(r => r.TextContent.Contains("Validate HEPA")).QuerySelector("button.rz-danger").Click();
        dialog.WaitForElement("button.rz-primary").Click();
        // After the delete, only 007's two seeded actions remain.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Train operators", "Update SOP" }, Actions().Order()));
    }

    // Opened on its own (no CCF number given) the action form refuses to save: the CCF number is required.
    [Fact]
    public void ActionWithoutCcfNumberIsNotSaved()
    {
        var form = Render<AddChangeControlAction>();
        form.Find("input[name='ActionDescription']").Change("Orphan action");
        form.Find("form").Submit();

        // The validation message shows and nothing is stored.
        Assert.Contains("CcfNumber is required", form.Markup);
        Assert.DoesNotContain(Service.GetChangeControlActions().Result, a => a.ActionDescription == "Orphan action");
    }

    [Fact]
    public void PrintViewShowsTheCcfWithItsActions()
    {
        var page = Render<CCFView>(p => p.Add(x => x.Id, Ccf(ThisYear + "007").Id));

        foreach (var text in new[] { "Change Control Form - " + ThisYear + "007", "Cleanroom", "Under Review", "Update SOP", "Priya Raman", "Train operators" })
            Assert.Contains(text, page.Markup);
        // The action of another CCF must not appear.
        Assert.DoesNotContain("Order filters", page.Markup);
        page.FindAll("button").First(b => b.TextContent.Contains("Print")).Click();
        // Checks that the Print button invoked `window.print` through JS interop.
        JSInterop.VerifyInvoke("window.print");
    }

    [Fact]
    public void ActionsListAndSearch()
    {
        var page = Render<ChangeControlActions>();
        // In the actions grid, column 2 is the description and column 1 the CCF number.
        Assert.Contains("Order filters", Cells(page, 2));

        page.Find("input[aria-label='Search by all string columns']").Input("Order");
        Assert.Equal(new[] { "CCF-2024-001" }, Cells(page, 1));
    }

    [Fact]
    public void CapaHomeRenders()
    {
        // Only checks that the CAPA home renders markup containing this number.
        Assert.Contains("CCF-2024-010", Render<CAPAHome>().Markup);
    }

    [Fact]
    public void QualityRecordsReachesEachDashboard()
    {
        var page = Render<QualityRecords>();
        var reached = new List<string>();

        // Labels are captured first because each click re-renders the page. Each button is then
        // found again by its label rather than by a stale element.
        foreach (var button in page.FindAll("button").Select(b => b.TextContent.Trim()).ToList())
        {
            page.FindAll("button").First(b => b.TextContent.Trim() == button).Click();
            reached.Add(new Uri(Navigation.Uri).AbsolutePath);
        }

        // The four dashboards are expected in this order, one for each button.
        Assert.Equal(new[] { "/deviation-home", "/cc-f-home", "/capa-home", "/safety-home" }, reached);
    }

    protected override void Dispose(bool disposing)
    {
        // Disposing the scope releases the context that was registered as an instance, which the
        // bUnit container does not dispose.
        scope.Dispose();
        base.Dispose(disposing);
    }
}
