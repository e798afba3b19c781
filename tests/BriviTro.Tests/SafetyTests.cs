/*
 * Exercises the audit-action pages with bUnit and the export endpoints over HTTP, against one app
 * host per test class whose database the nested factory seeds with three actions. The constructor
 * takes the database context and upload service from a scope of that host and registers them in
 * the bUnit container, so rendered pages, the Service helper and the HTTP client all work on the
 * same rows. Tests that add rows give them ids of their own and remove them again, so the three
 * seeded actions stay in place for the filter and count checks. The scope lives as long as the
 * test object and is closed in Dispose.
 */
using System.Net;
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_AuditActions;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class SafetyTests : BunitContext, IClassFixture<SafetyTests.Factory>
{
    // Two actions as the source system gives them, and one with status, zone and due date left empty.
    public class Factory : AppFactory
    {
        public Factory() : base("safety")
        {
            // Seeding runs once per fixture in a scope of its own, and each create is waited on so
            // the rows exist before any test starts.
            using var scope = Services.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<AOL_AuditActionsService>();
            service.CreateAuditAction(new AuditAction { Id = 501, ActionTitle = "Guard missing on press", Zone = "Zone A", ActionType = "Unsafe Act", ActionStatus = "Open", ClosureDueDate = new DateTime(2020, 1, 1) }).Wait();
            service.CreateAuditAction(new AuditAction { Id = 502, ActionTitle = "Spill near dock", Zone = "Zone B", ActionType = "Unsafe Act", ActionStatus = "Closed", ClosureDueDate = new DateTime(2020, 1, 1) }).Wait();
            service.CreateAuditAction(new AuditAction { Id = 503, ActionTitle = "Ladder not tagged" }).Wait();
        }
    }

    private readonly Factory factory;
    private readonly IServiceScope scope;

    public SafetyTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // The context and upload service are the host's own instances, so pages rendered here and
        // the HTTP client share one database.
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_AuditActionsContext>());
        Services.AddScoped<AOL_AuditActionsService>();
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AuditUploadService>());
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        // Loose mode makes any JS call without a setup return a default instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Every test here runs as a signed-in user holding the admin role.
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
    }

    /// <summary>
    /// Resolved from the bUnit container, so it works through the same registrations the rendered
    /// pages get.
    /// </summary>
    private AOL_AuditActionsService Service => Services.GetRequiredService<AOL_AuditActionsService>();

    /// <summary>
    /// Navigation comes before rendering, so the page finds the filter in the query string when it
    /// initialises.
    /// </summary>
    private string[] Titles(string filter)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo($"/audit-actions?filter={filter}");
        return Titles(Render<AuditActions>());
    }

    /// <summary>
    /// The title is the eighth cell of each data row, so a column added before it moves this index.
    /// </summary>
    private static string[] Titles(IRenderedComponent<AuditActions> page) =>
        page.FindAll("tr.rz-data-row").Select(r => r.QuerySelectorAll("td")[7].TextContent.Trim()).ToArray();

    [Fact]
    public void SafetyHomeShowsCountsAndCharts()
    {
        // The chart asks JS for its drawing area; this setup gives it a 600 by 300 size, where
        // Loose mode would hand back a default.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new Radzen.Blazor.Rendering.Rect { Width = 600, Height = 300 });

        var page = Render<SafetyHome>();

        // The four tiles are read in page order against the three seeded actions: one Open, one
        // Closed and one with neither status nor due date.
        Assert.Equal(new[] { "3", "1", "1", "1" }, page.FindAll(".metric-value").Select(e => e.TextContent.Trim()));
        // Chart text can arrive after the first render, so this check waits and retries.
        page.WaitForAssertion(() => Assert.Contains("Zone B", page.Markup));
        Assert.Contains("Unsafe Act", page.Markup);
    }

    [Fact]
    public void AuditActionsFiltersOpenClosedOverdue()
    {
        // Overdue keeps only the open action: the closed one has the same past due date, and the
        // third has no due date at all. All still lists that third row even though it has no
        // status.
        Assert.Equal(new[] { "Guard missing on press" }, Titles("Open"));
        Assert.Equal(new[] { "Spill near dock" }, Titles("Closed"));
        Assert.Equal(new[] { "Guard missing on press" }, Titles("Overdue"));
        Assert.Equal(3, Titles("All").Length);
    }

    [Fact]
    public void AuditActionsSearchDeleteAndExcel()
    {
        // A throwaway row with its own id is deleted below, which leaves the seeded rows for the
        // other tests.
        Service.CreateAuditAction(new AuditAction { Id = 610, ActionTitle = "Delete me" }).Wait();
        // The dialog host must be rendered for the delete confirmation to have somewhere to
        // appear.
        var dialog = Render<RadzenDialog>();
        var page = Render<AuditActions>();

        page.Find("input[aria-label='Search by all string columns']").Input("Spill");
        Assert.Equal(new[] { "Spill near dock" }, Titles(page));

        // The split button's main click exports the grid as it stands after the search; the file
        // bytes are the third argument of the downloadFile JS call.
        page.Find(".rz-splitbutton button").Click();
        var bytes = (byte[])JSInterop.Invocations["downloadFile"].Single().Arguments[2];
        using var workbook = new XLWorkbook(new MemoryStream(bytes));
        // Column 7 of the sheet mirrors the grid's title column, with the header in row 2 and the
        // one matching action in row 3.
        Assert.Equal("ActionTitle", workbook.Worksheet(1).Cell(2, 7).GetString());
        Assert.Equal("Spill near dock", workbook.Worksheet(1).Cell(3, 7).GetString());

        // Searching for the new row leaves one row, so the single danger button is that row's
        // delete.
        page.Find("input[aria-label='Search by all string columns']").Input("Delete me");
        page.Find("button.rz-danger").Click();
        dialog.WaitForElement("button.rz-primary").Click();
        // The grid empties only after the confirmed delete has run, hence the wait.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("tr.rz-data-row")));
        Assert.Null(Service.GetAuditActionById(610).Result);
    }

    [Fact]
    public void AuditViewShowsOneAction()
    {
        var page = Render<AuditView>(p => p.Add(x => x.Id, 501));

        Assert.Contains("Audit Action Detailed View - 501", page.Markup);
        Assert.Contains("Guard missing on press", page.Markup);
        Assert.Contains("Zone A", page.Markup);
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcel()
    {
        var client = factory.CreateClient();

        // The $filter carries a lambda string escaped for the URL. Only the Open action passes, so
        // the CSV is a header line plus one row, while the unfiltered Excel file holds every
        // action.
        var csv = await client.GetStringAsync("/export/AOL_AuditActions/auditactions/csv(fileName='Audit')?$filter=" + Uri.EscapeDataString("i => i.ActionStatus == \"Open\""));
        var excel = await client.GetAsync("/export/AOL_AuditActions/auditactions/excel(fileName='Audit')");
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());

        Assert.Equal(2, csv.Trim().Split('\n').Length);
        Assert.Contains("\"Guard missing on press\"", csv);
        Assert.Equal(HttpStatusCode.OK, excel.StatusCode);
        Assert.Contains(workbook.Worksheet(1).CellsUsed(), c => c.GetString() == "Spill near dock");
    }

    // The upload reads the sheet, then stops at the SQL Server call: here the connection string is PostgreSQL's.
    [Fact]
    public void UploadReadsTheSheetThenStopsAtTheSqlServerCall()
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add("Actions");
        sheet.Cell(1, 1).Value = "ID"; sheet.Cell(1, 2).Value = "Action Title (Name / Number)"; sheet.Cell(1, 3).Value = "Closure Due Date"; sheet.Cell(1, 4).Value = "Days Past Closure Due";
        sheet.Cell(2, 1).Value = 701; sheet.Cell(2, 2).Value = "Blocked exit"; sheet.Cell(2, 3).Value = new DateTime(2026, 2, 1); sheet.Cell(2, 4).Value = "n/a";
        var stream = new MemoryStream();
        workbook.SaveAs(stream);
        var page = Render<UploadAuditActions>();

        // ToArray copies the whole buffer, so the stream's position after SaveAs does not matter.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(stream.ToArray(), "actions.xlsx"));
        page.Find("button.rz-primary").Click();

        // The failure surfaces as the last notification, and the page still shows the chosen file
        // name.
        var message = Services.GetRequiredService<NotificationService>().Messages.Last();
        Assert.Equal(("Error", "Keyword not supported: 'host'."), (message.Summary, message.Detail));
        Assert.Contains("actions.xlsx", page.Markup);
    }

    // The Add form asks for the source system's Id: left empty it is 0, stored as given (the database generates no key), and only once.
    [Fact]
    public void AddFormStoresTheIdAsGivenAndRefusesItTwice()
    {
        var first = Render<AddAuditAction>();
        first.Find("input[name='ActionTitle']").Change("No id given");
        first.Find("form").Submit();
        var second = Render<AddAuditAction>();
        // The second form is submitted untouched, so it also carries Id 0 and collides with the
        // first.
        second.Find("form").Submit();

        Assert.Equal("No id given", Service.GetAuditActionById(0).Result?.ActionTitle);
        Assert.DoesNotContain("Cannot save AuditAction", first.Markup);
        Assert.Contains("Cannot save AuditAction", second.Markup);
        // Removing row 0 leaves the shared database as the factory seeded it.
        Service.DeleteAuditAction(0).Wait();
    }

    protected override void Dispose(bool disposing)
    {
        // The scope owns the context handed to the bUnit container, so it is closed here before
        // the base context is disposed.
        scope.Dispose();
        base.Dispose(disposing);
    }
}
