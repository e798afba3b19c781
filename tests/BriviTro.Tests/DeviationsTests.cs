/*
 * Tests the deviation pages and the deviation service against a shared app factory. Unlike the
 * change-control tests, each test builds its own bUnit context through PageContext on a fresh
 * scope, and SetDeviations first empties both deviation tables, so no test sees another's rows.
 * Navigation is replaced by UrlRecorder, which only records the target URI; export tests then
 * fetch that URI over HTTP from the factory. Tests that pick users from dropdowns first call
 * WaitForSyncedUsers, which polls until the hosted sync has filled the user table.
 */
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_Deviation;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

// The user pick-lists read the users the hosted sync takes from the Azure AD stand-in (https://localhost:5100).
public class DeviationsTests : IClassFixture<DeviationsTests.Factory>
{
    public class Factory : AppFactory { public Factory() : base("deviations") { } }

    private readonly Factory factory;
    /// <summary>
    /// The current year as text, e.g. "2025", used to build expected numbers such as
    /// "DEV-2025-001".
    /// </summary>
    private static readonly string Year = DateTime.Now.Year.ToString();

    public DeviationsTests(Factory factory) => this.factory = factory;

    private BunitContext PageContext(IServiceScope scope)
    {
        // A fresh context per call; callers dispose it with `using`.
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        // Using the scope's context instance lets the page's service and the test's own queries
        // share one context.
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_DeviationContext>());
        ctx.Services.AddScoped<AOL_DeviationService>();
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>());
        ctx.Services.AddScoped<SecurityService>();
        // Replaces bUnit's navigation manager, so navigating records the URI without notifying the
        // page.
        ctx.Services.AddSingleton<NavigationManager, UrlRecorder>();
        // The signed-in name becomes InitiatedBy and is the target of the "assigned" filter.
        ctx.AddAuthorization().SetAuthorized("Asha Patel");
        return ctx;
    }

    private async Task WaitForSyncedUsers(IServiceScope scope)
    {
        var context = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
        // Polls up to 60 times at 500 ms each, about 30 seconds at most, until at least eight
        // users exist. It returns without failing if they never arrive, and Count() queries the
        // database on each pass.
        for (var i = 0; i < 60 && context.AzureAdUsers.Count() < 8; i++) await Task.Delay(500);
    }

    private async Task<List<DeviationMasterTable>> SetDeviations(params DeviationMasterTable[] rows)
    {
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AOL_DeviationContext>();
        // Actions go along with masters so that no rows from earlier tests remain.
        context.DeviationActions.RemoveRange(context.DeviationActions);
        context.DeviationMasterTables.RemoveRange(context.DeviationMasterTables);
        // The deletes are saved before the adds, so the table is empty when the new rows are
        // inserted.
        await context.SaveChangesAsync();
        context.DeviationMasterTables.AddRange(rows);
        await context.SaveChangesAsync();
        // The same instances are returned, with their Ids filled in by the save, so callers can
        // open pages by Id.
        return rows.ToList();
    }

    private static DeviationMasterTable Deviation(string number, string status, string description = null, DateTime? closure = null) =>
        new() { DeviationNumber = number, WorkflowStatus = status, DeviationDescription = description, ClosureDate = closure, Site = "Bengalore", CreatedDate = DateTime.Now };

    /// <summary>
    /// `dropDown` is the zero-based position among every Radzen dropdown on the page. The item must
    /// match its trimmed text exactly, or First throws.
    /// </summary>
    private static void Pick(IRenderedComponent<IComponent> page, int dropDown, string item) =>
        page.FindAll(".rz-dropdown")[dropDown].QuerySelectorAll(".rz-dropdown-item").First(li => li.TextContent.Trim() == item).Click();

    [Fact]
    public async Task RaiseDeviationWithUsersFromTheSyncedListNumbersEachAndGoesHome()
    {
        await SetDeviations();
        using var scope = factory.Services.CreateScope();
        await WaitForSyncedUsers(scope);
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        var page = ctx.Render<AddDeviationMasterTable>();
        page.FindAll("textarea")[0].Change("Chiller tripped during batch");
        // On the add form, the third and fourth dropdowns fill PreliminaryAssignedTo and
        // HodAssignedTo, as the assertion below shows.
        Pick(page, 2, "Priya Raman");
        Pick(page, 3, "Lena Fischer");
        page.Find("form").Submit();
        // A second, empty form still saves and gets the next number.
        ctx.Render<AddDeviationMasterTable>().Find("form").Submit();

        var saved = (await scope.ServiceProvider.GetRequiredService<AOL_DeviationService>().GetDeviationMasterTables()).OrderBy(d => d.Id).ToList();
        // This synced user is not offered on the form.
        Assert.DoesNotContain("Tom Brennan", page.Markup);
        // With the tables emptied, numbering starts at 001 for the current year.
        Assert.Equal(new[] { $"DEV-{Year}-001", $"DEV-{Year}-002" }, saved.Select(d => d.DeviationNumber));
        Assert.Equal(("Chiller tripped during batch", "Priya Raman", "Lena Fischer", "Asha Patel", "Open"),
            (saved[0].DeviationDescription, saved[0].PreliminaryAssignedTo, saved[0].HodAssignedTo, saved[0].InitiatedBy, saved[0].WorkflowStatus));
        Assert.EndsWith("/deviation-home", navigation.Uri);
    }

    [Fact]
    public async Task CreateWithoutTheRequiredNumberFailsAndTheNextCreateStillSaves()
    {
        await SetDeviations();
        using var scope = factory.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<AOL_DeviationService>();

        // A null number makes the save fail with DbUpdateException.
        await Assert.ThrowsAsync<DbUpdateException>(() => service.CreateDeviationMasterTable(Deviation(null, "Open")));
        // The same service then saves normally, so the failed insert does not block later creates.
        await service.CreateDeviationMasterTable(Deviation(await service.GenerateNextDeviationNumberAsync(), "Open"));

        Assert.Equal(new[] { $"DEV-{Year}-001" }, (await service.GetDeviationMasterTables()).Select(d => d.DeviationNumber));
    }

    [Fact]
    public async Task NextNumberFollowsTheHighestOfThisYear()
    {
        // The 2020 number is ignored because it is from another year. 009 beats 003, so the next
        // number is 010, kept to three digits.
        await SetDeviations(Deviation("DEV-2020-041", "Open"), Deviation($"DEV-{Year}-009", "Open"), Deviation($"DEV-{Year}-003", "Open"));
        using var scope = factory.Services.CreateScope();

        Assert.Equal($"DEV-{Year}-010", await scope.ServiceProvider.GetRequiredService<AOL_DeviationService>().GenerateNextDeviationNumberAsync());
    }

    [Fact]
    public async Task DashboardCountsAndListsTheLatest()
    {
        // Under review counts A, B and E (Open or Under Review); approved counts C and D (Approved
        // or Closed). Overdue counts only E, which is open with yesterday's closure date; D's past
        // closure date does not count because it is closed.
        await SetDeviations(Deviation("DEV-A", "Open", "Leak"), Deviation("DEV-B", "Under Review"), Deviation("DEV-C", "Approved"),
            Deviation("DEV-D", "Closed", closure: DateTime.Today.AddDays(-3)), Deviation("DEV-E", "Open", "Late one", DateTime.Today.AddDays(-1)));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<DeviationHome>();
        // The click only records the list URL with type=review.
        page.FindAll("button").First(b => b.TextContent.Contains("UNDER REVIEW")).Click();

        Assert.Contains("TOTAL DEVIATION (5)", page.Markup);
        Assert.Contains("UNDER REVIEW (3)", page.Markup);
        Assert.Contains("APPROVED (2)", page.Markup);
        Assert.Contains("OVERDUE (1)", page.Markup);
        Assert.Contains("Late one", page.Markup);
        Assert.Contains("DEV-A", page.Markup);
        Assert.EndsWith("/deviation-master-tables?type=review", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task ListFiltersByType()
    {
        var mine = Deviation("DEV-MINE", "Under Review");
        mine.HodAssignedTo = "Asha Patel";
        await SetDeviations(Deviation("DEV-OPEN", "Open"), Deviation("DEV-APPROVED", "Approved"),
            Deviation("DEV-LATE", "Under Review", closure: DateTime.Today.AddDays(-1)), mine);
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        // Navigates, renders, and returns the seeded numbers found in the markup in a fixed order,
        // so grid order does not matter.
        string Listed(string type)
        {
            navigation.NavigateTo($"/deviation-master-tables?type={type}");
            var markup = ctx.Render<DeviationMasterTables>().Markup;
            return string.Join(",", new[] { "DEV-OPEN", "DEV-APPROVED", "DEV-LATE", "DEV-MINE" }.Where(markup.Contains));
        }

        Assert.Equal("DEV-OPEN,DEV-APPROVED,DEV-LATE,DEV-MINE", Listed("total"));
        Assert.Equal("DEV-OPEN,DEV-LATE,DEV-MINE", Listed("review"));
        Assert.Equal("DEV-APPROVED", Listed("approved"));
        // DEV-LATE is overdue because its closure date has passed while it is under review.
        Assert.Equal("DEV-LATE", Listed("overdue"));
        Assert.Equal("DEV-MINE", Listed("assigned"));
        // The URL still carries type=assigned, so searching "DEV" matches every number yet still
        // leaves out the other rows: the search narrows the type filter and does not replace it.
        var assigned = ctx.Render<DeviationMasterTables>();
        assigned.Find("input[aria-label='Search by all string columns']").Input("DEV");
        assigned.WaitForAssertion(() => Assert.DoesNotContain("DEV-OPEN", assigned.Markup));
        Assert.Contains("DEV-MINE", assigned.Markup);
    }

    [Fact]
    public async Task ListSearchesDeletesAndExportsExcelAndCsv()
    {
        await SetDeviations(Deviation("DEV-1", "Open", "Chiller tripped"), Deviation("DEV-2", "Open", "Door left open"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var client = factory.CreateClient();
        var dialogs = ctx.Render<RadzenDialog>();

        var page = ctx.Render<DeviationMasterTables>();
        page.Find("input[aria-label='Search by all string columns']").Input("Chiller");
        page.WaitForAssertion(() => Assert.DoesNotContain("Door left open", page.Markup));
        // Export only records the file URL, which is fetched next over HTTP.
        page.FindAll("button").First(b => b.TextContent.Contains("Export")).Click();
        var excel = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);
        // This call moves the recorded URI to the CSV endpoint, with filter "true" and three
        // selected columns.
        await ctx.Services.GetRequiredService<AOL_DeviationService>().ExportDeviationMasterTablesToCSV(new Query { Filter = "true", Select = "Id,DeviationNumber,Site" }, "DeviationMasterTables");
        var csv = (await (await client.GetAsync(new Uri(navigation.Uri).PathAndQuery)).Content.ReadAsStringAsync()).Trim().Split('\n');
        // The grid is still filtered to DEV-1, so this deletes DEV-1; the first button in the
        // confirm dialog accepts.
        page.FindAll("button").First(b => b.TextContent.Contains("delete")).Click();
        dialogs.WaitForElement(".rz-dialog-confirm-buttons").QuerySelectorAll("button")[0].Click();

        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        var sheet = workbook.Worksheet(1);
        Assert.Equal("DeviationMasterTables.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        Assert.Equal(("Id", "DeviationNumber"), (sheet.Cell(1, 1).GetString(), sheet.Cell(1, 2).GetString()));
        // The sheet holds only DEV-1 below its header, so the export kept the search.
        Assert.Equal(new[] { "DEV-1" }, sheet.Column(2).CellsUsed().Skip(1).Select(c => c.GetString()));
        Assert.Equal("\"Id\",\"DeviationNumber\",\"Site\"", csv[0].Trim());
        // The filter "true" exports both rows: csv[0] is the header and csv[2] the second row.
        Assert.EndsWith(",\"DEV-2\",\"Bengalore\"", csv[2].Trim());
        // AsNoTracking reads the database instead of entities the shared context already tracks.
        page.WaitForAssertion(() => Assert.Equal(new[] { "DEV-2" }, scope.ServiceProvider.GetRequiredService<AOL_DeviationContext>().DeviationMasterTables.AsNoTracking().Select(d => d.DeviationNumber)));
    }

    [Fact]
    public async Task WorkflowReviewRootCauseExtensionAndClosureAreSaved()
    {
        var row = (await SetDeviations(Deviation("DEV-W", "Open", "Leak")))[0];
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<EditDeviationMasterTable>(p => p.Add(x => x.Id, row.Id));
        // Dropdown indices follow the edit page's layout: 0, 1 and 5 are the three review
        // statuses, 6 is the extension flag and 9 is the workflow status.
        Pick(page, 0, "Reviewed");
        Pick(page, 1, "Reviewed");
        Pick(page, 5, "Reviewed");
        page.Find("textarea[placeholder='Root causes']").Change("Worn seal");
        Pick(page, 6, "Yes");
        // The seventh textarea holds the first extension's justification.
        page.FindAll("textarea")[6].Change("Spares awaited");
        page.Find("textarea[placeholder='Review & Commands']").Change("Seal replaced");
        Pick(page, 9, "Closed");
        page.Find("form").Submit();

        var saved = await scope.ServiceProvider.GetRequiredService<AOL_DeviationService>().GetDeviationMasterTableById(row.Id);
        Assert.Equal(("Reviewed", "Reviewed", "Reviewed"), (saved.PreliminaryReviewStatus, saved.HodReviewStatus, saved.DqaReviewStatus));
        // Choosing each status stamps today's date, and choosing Closed also sets ClosureDate.
        Assert.All(new[] { saved.PreliminaryReviewDateTime, saved.HodReviewDateTime, saved.DqaReviewDateTime, saved.ClosureDate, saved.LastUpdatedDate },
            d => Assert.Equal(DateTime.Today, d?.Date));
        Assert.Equal(("Worn seal", "Yes", "Spares awaited", "Seal replaced", "Closed"),
            (saved.RootCauseFinal, saved.Extension1Required, saved.Extension1Justification, saved.FinalClosureRemark, saved.WorkflowStatus));
        Assert.EndsWith("/deviation-master-tables", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task CapaActionsAreAddedEditedWithAnAttachmentAndDeleted()
    {
        var row = (await SetDeviations(Deviation("DEV-C", "Open")))[0];
        using var scope = factory.Services.CreateScope();
        await WaitForSyncedUsers(scope);
        var context = scope.ServiceProvider.GetRequiredService<AOL_DeviationContext>();
        using var ctx = PageContext(scope);
        var dialogs = ctx.Render<RadzenDialog>();
        var page = ctx.Render<EditDeviationMasterTable>(p => p.Add(x => x.Id, row.Id));

        page.FindAll("button").First(b => b.TextContent.Contains("Add Action")).Click();
        // Submitting the empty dialog shows the required-field message and keeps the dialog open.
        dialogs.WaitForElement("form").Submit();
        Assert.Contains("ActionDescription is required", dialogs.Markup);
        dialogs.Find("input[name=ActionDescription]").Change("Replace seal");
        // The responsible-person list comes from the synced users, which is why this test waits
        // for them.
        dialogs.FindAll(".rz-dropdown-item").First(li => li.TextContent.Trim() == "Marcus Lee").Click();
        dialogs.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Replace seal", page.Markup));

        // Clicking the action's cell opens its edit dialog.
        page.FindAll("td").First(td => td.TextContent.Trim() == "Replace seal").Click();
        dialogs.WaitForComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("seal report", "report.txt"));
        dialogs.FindAll(".rz-dropdown-item").First(li => li.TextContent.Trim() == "Closed").Click();
        dialogs.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("report.txt", page.Markup));
        // Read before the delete; the assertions below check this snapshot.
        var action = context.DeviationActions.AsNoTracking().Single();

        page.FindAll("button").First(b => b.TextContent.Contains("delete")).Click();
        dialogs.WaitForElement(".rz-dialog-confirm-buttons").QuerySelectorAll("button")[0].Click();

        Assert.Equal(("DEV-C", "Replace seal", "Marcus Lee", "Closed"), (action.DeviationNumber, action.ActionDescription, action.ResponsiblePerson, action.ActionStatus));
        // The uploaded file is stored as its raw bytes.
        Assert.Equal("seal report", System.Text.Encoding.UTF8.GetString(action.AttachmentFile));
        page.WaitForAssertion(() => Assert.Empty(context.DeviationActions.AsNoTracking()));
    }

    [Fact]
    public async Task ViewShowsTheDeviationWithItsActionsAndPrints()
    {
        var row = (await SetDeviations(Deviation("DEV-V", "Closed", "Chiller tripped")))[0];
        using var scope = factory.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<AOL_DeviationService>();
        // The action links to the deviation through DeviationNumber, not Id.
        await service.CreateDeviationAction(new DeviationAction { DeviationNumber = "DEV-V", ActionDescription = "Replace seal", ResponsiblePerson = "Marcus Lee", CreatedDate = DateTime.Now });
        using var ctx = PageContext(scope);

        var page = ctx.Render<ViewDev>(p => p.Add(x => x.Id, row.Id));
        page.FindAll("button").First(b => b.TextContent.Contains("Print")).Click();

        Assert.Contains("DEV-V", page.Markup);
        Assert.Contains("Chiller tripped", page.Markup);
        // The action's responsible person must appear inside the ledger table, not just anywhere
        // on the page.
        Assert.Contains("Marcus Lee", page.Find(".ledger-table").TextContent);
        ctx.JSInterop.VerifyInvoke("window.print");
    }

    // Records where the page navigates without re-rendering it (the 92-column grid re-renders slowly in bUnit).
    public class UrlRecorder : NavigationManager
    {
        public UrlRecorder() => Initialize("http://localhost/", "http://localhost/");
        protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
    }
}
