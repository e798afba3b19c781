/*
 * Integration tests for the equipment pages, their exports and the file and export endpoints, all
 * run against one shared class fixture. Each test first calls Seed, which empties the equipment
 * and history card tables and writes two equipment records and one card. The test then either
 * renders a page in a bUnit context built by PageContext or calls the server through an HTTP
 * client. Pages get their data services from a scope of the fixture, so Saved and HistoryCards,
 * which read through fresh scopes without tracking, see what a page wrote. Downloads are checked
 * through recorded JS interop calls, whose third argument Workbook opens as a workbook.
 */
using System.Net;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using EquipmentHistoryCard = BriviTro.Models.AOL_HistoryCard.EquipmentHistoryCard;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

/// <summary>
/// xUnit builds one Factory for the whole class and runs its tests one after another, so the reseed
/// at the start of every test is what keeps them apart.
/// </summary>
public class EquipmentTests : IClassFixture<EquipmentTests.Factory>
{
    public class Factory : AppFactory { public Factory() : base("equipment") { } }

    /// <summary>
    /// Read once when the type loads, so every date a test seeds and every date it expects share
    /// one base.
    /// </summary>
    private static readonly DateTime Today = DateTime.Today;
    /// <summary>
    /// First day of this month, one month back, plus 14 days: always the 15th of the previous
    /// month, which is also the date EQ-001 was calibrated.
    /// </summary>
    private static readonly DateTime LastMonth = new DateTime(Today.Year, Today.Month, 1).AddMonths(-1).AddDays(14);

    private readonly Factory factory;

    public EquipmentTests(Factory factory) => this.factory = factory;

    // Two equipment records: EQ-001 calibrated last month, due in 10 days, warranty ending in 5 days, with a file;
    // EQ-002 overdue by 3 days, warranty far away. One history card row.
    private async Task<List<EquipmentMaster>> Seed()
    {
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AOL_EQUIPMENT_MASTERContext>();
        // Removing and adding are saved together, so records an earlier test added, such as
        // EQ-003, are gone before the two new ones are written.
        context.EquipmentMasters.RemoveRange(context.EquipmentMasters);
        var items = new List<EquipmentMaster>
        {
            new() { EquipmentName = "Balance", EquipmentNumber = "EQ-001", LabName = "QC Lab", PmorCalibrationRequired = "Calibration", Priority = "Critical", Frequency = "1 Month",
                    MonthlyCalibrationDate = LastMonth, MonthlyCalibrationDue = Today.AddDays(10), WarrantyType = "Warranty", WarrantyEndDate = Today.AddDays(5),
                    IsActive = "Active", CreatedBy = "Asha Patel", CreatedDate = Today, UpdatedDate = Today, FileName = "certificate.pdf", FileData = "%PDF-1.4"u8.ToArray() },
            new() { EquipmentName = "Chiller", EquipmentNumber = "EQ-002", LabName = "Utility", PmorCalibrationRequired = "PM", Priority = "Non Critical", Frequency = "3 Months",
                    QuarterlyCalibrationDate = Today.AddMonths(-3).AddDays(-3), QuarterlyCalibrationDue = Today.AddDays(-3), WarrantyEndDate = Today.AddDays(90),
                    IsActive = "Active", CreatedDate = Today, UpdatedDate = Today },
        };
        context.EquipmentMasters.AddRange(items);
        // Saving fills in the generated Id of each item in the returned list, which the edit tests
        // pass to their pages.
        await context.SaveChangesAsync();

        var cards = scope.ServiceProvider.GetRequiredService<AOL_HistoryCardContext>();
        // The history card table is cleared the same way, so HistoryCards sees only this row plus
        // whatever the test itself adds.
        cards.EquipmentHistoryCards.RemoveRange(cards.EquipmentHistoryCards);
        cards.EquipmentHistoryCards.Add(new EquipmentHistoryCard { EquipmentId = "EQ-002", ActivityType = "PM", CreatedBy = "Priya Raman", ActivityDate = Today });
        await cards.SaveChangesAsync();
        return items;
    }

    /// <summary>
    /// Builds a fresh bUnit context signed in as the given user and role, with the data services
    /// taken from the caller's fixture scope.
    /// </summary>
    private BunitContext PageContext(IServiceScope scope, string user = "Asha Patel", string role = "TRAC_Admin")
    {
        var ctx = new BunitContext();
        // Loose mode lets unplanned JS calls such as downloadFile or window.print succeed with
        // default results while still recording them for the asserts.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        // Registered as singletons so the rendered page works on the same database as Seed and
        // Saved, rather than on services the bUnit container would build.
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<LANRAVEX_EQUIPMENT_MASTERService>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_HistoryCardService>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<Audit_TrailService>());
        // SecurityService is built by the bUnit container and reads the user and role set by the
        // fake authorization below.
        ctx.Services.AddScoped<SecurityService>();
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized(user);
        auth.SetRoles(role);
        return ctx;
    }

    private EquipmentMaster Saved(string number)
    {
        using var scope = factory.Services.CreateScope();
        // AsNoTracking reads the stored row and not an entity cached in this scope;
        // SingleOrDefault returns null when no row has the number and throws if two do.
        return scope.ServiceProvider.GetRequiredService<AOL_EQUIPMENT_MASTERContext>().EquipmentMasters.AsNoTracking().SingleOrDefault(e => e.EquipmentNumber == number);
    }

    private List<EquipmentHistoryCard> HistoryCards()
    {
        using var scope = factory.Services.CreateScope();
        // Ordered by Id, so Last() in the tests is the card written most recently.
        return scope.ServiceProvider.GetRequiredService<AOL_HistoryCardContext>().EquipmentHistoryCards.AsNoTracking().OrderBy(c => c.Id).ToList();
    }

    /// <summary>
    /// Opens the workbook passed as the third argument of the index-th call to the given JS
    /// function; index 0 is the first download of the test.
    /// </summary>
    private static XLWorkbook Workbook(BunitContext ctx, int index = 0, string function = "downloadFile")
        => new(new MemoryStream((byte[])ctx.JSInterop.Invocations[function][index].Arguments[2]));

    [Fact]
    public async Task AddEquipmentMasterRefusesAnEmptyEquipmentNumberThenSavesTheEquipment()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<AddEquipmentMaster>();
        page.Find("input[name=EquipmentName]").Change("Incubator");
        // The first submit has a name but no number, so validation must stop it.
        page.Find("form").Submit();

        Assert.Contains("Equipment Number is required", page.Markup);
        // Saved(null) looks for a row with no number at all, proving the refused form wrote
        // nothing.
        Assert.Null(Saved(null));

        page.Find("input[name=EquipmentNumber]").Change("EQ-003");
        page.Find("form").Submit();

        var saved = Saved("EQ-003");
        // The page fills in the signed-in user as creator and Active as status, neither of which
        // the test typed.
        Assert.Equal(("Incubator", "Active", "Asha Patel"), (saved.EquipmentName, saved.IsActive, saved.CreatedBy));
    }

    [Fact]
    public async Task DashboardCountsWarrantyDueAndDownloadsItsPdf()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<EquipmentHome>();
        // Waits because the dashboard loads its counts after the first render; the last span of
        // the button holds the count, and only EQ-001 counts, its warranty ending in 5 days
        // against 90 for EQ-002.
        page.WaitForAssertion(() => Assert.Equal("1", page.FindAll("button").Single(b => b.TextContent.Contains("Warranty Due")).QuerySelectorAll("span").Last().TextContent.Trim()));
        await page.FindAll("button").Single(b => b.TextContent.Contains("Warranty Due")).ClickAsync(new());

        // Unlike the Excel downloads, the third argument here is a base64 string, so it is decoded
        // before the first four bytes are checked for the PDF signature.
        var download = ctx.JSInterop.Invocations["downloadFile"].Single().Arguments;
        Assert.Equal(("Warranty-Due-Report.pdf", "application/pdf"), (download[0], download[1]));
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)download[2]), 0, 4));
    }

    [Fact]
    public async Task BothEquipmentListsFilterByTheirQueryParameters()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        // each page follows the address bar: render and read one at a time
        string Rows<TPage>(string uri) where TPage : IComponent
        {
            // The pages read their query parameters when they are rendered, so navigation must
            // come before Render.
            navigation.NavigateTo(uri);
            var page = ctx.Render<TPage>();
            // Joins the equipment numbers shown in the grid, so two rows would read as
            // "EQ-001,EQ-002".
            var rows = string.Join(",", page.FindAll("td span[title^='EQ-']").Select(s => s.TextContent));
            // Disposed before the next render so that two pages never share the context at once.
            page.Dispose();
            return rows;
        }

        // Lab Utility matches only EQ-002.
        Assert.Equal("EQ-002", Rows<EquipmentMasters>("/equipment-masters?lab=Utility"));
        // EQ-002 fell due 3 days ago while EQ-001 is due in 10 days, so only EQ-002 is overdue.
        Assert.Equal("EQ-002", Rows<EquipmentMasterDetails>("/equipment-master-details?dueType=overdue"));
        // The window runs from the 14th to the 16th of last month and holds EQ-001's calibration;
        // EQ-002 was done about three months ago and falls outside.
        Assert.Equal("EQ-001", Rows<EquipmentMasterDetails>($"/equipment-master-details?filterFromDashboard=completedcalibration&from={LastMonth.AddDays(-1):yyyy-MM-dd}&to={LastMonth.AddDays(1):yyyy-MM-dd}"));
    }

    [Fact]
    public async Task DueExportsAndExcelDownloadTheListedEquipment()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        // The dialog host must be rendered for the custom date export to open its picker dialog.
        var dialog = ctx.Render<RadzenDialog>();
        var page = ctx.Render<EquipmentMasters>();
        var export = page.FindComponent<RadzenSplitButton>().Instance;
        // Items are keyed by their Value so each export can be clicked by name.
        var items = page.FindComponents<RadzenSplitButtonItem>().Select(i => i.Instance).ToDictionary(i => i.Value);

        await page.InvokeAsync(() => export.Click.InvokeAsync(items["upcomingdue"]));
        await page.InvokeAsync(() => export.Click.InvokeAsync(items["lastmonthcompleted"]));
        // Not awaited yet: the click waits for the date dialog to close, so the dates are set and
        // Export is pressed first.
        var custom = page.InvokeAsync(() => export.Click.InvokeAsync(items["customdate"]));
        var pickers = dialog.FindComponents<RadzenDatePicker<DateTime?>>();
        // From 10 days ago to today holds EQ-002, due 3 days ago, but not EQ-001, due in 10 days.
        await dialog.InvokeAsync(() => pickers[0].Instance.ValueChanged.InvokeAsync(Today.AddDays(-10)));
        await dialog.InvokeAsync(() => pickers[1].Instance.ValueChanged.InvokeAsync(Today));
        dialog.FindAll("button").Single(b => b.TextContent.Contains("Export")).Click();
        await custom;
        await page.InvokeAsync(() => export.Click.InvokeAsync(items["xlsx"]));

        // The downloads were recorded in click order: upcoming, last month, custom and then the
        // full list.
        var names = ctx.JSInterop.Invocations["downloadFile"].Select(i => (string)i.Arguments[0]).ToList();
        Assert.Equal($"UpcomingDue_{DateTime.Now:yyyyMMdd}.xlsx", names[0]);
        Assert.Equal($"CustomDue_{Today.AddDays(-10):yyyyMMdd}_{Today:yyyyMMdd}.xlsx", names[2]);
        Assert.Equal("EquipmentMasters.xlsx", names[3]);
        // Data starts at row 3 in these sheets; EQ-001 is the only upcoming item and its frequency
        // is shown as Monthly.
        using (var upcoming = Workbook(ctx, 0))
            Assert.Equal(("EQ-001", "Monthly", Today.AddDays(10)), (upcoming.Worksheet(1).Cell(3, 6).GetString(), upcoming.Worksheet(1).Cell(3, 10).GetString(), upcoming.Worksheet(1).Cell(3, 11).GetDateTime()));
        // The last month sheet carries EQ-001 with its calibration date, the 15th of last month.
        using (var lastMonth = Workbook(ctx, 1))
            Assert.Equal(("EQ-001", LastMonth), (lastMonth.Worksheet(1).Cell(3, 6).GetString(), lastMonth.Worksheet(1).Cell(3, 11).GetDateTime()));
        // Last used row 3 means EQ-002 is the only data row.
        using (var customDue = Workbook(ctx, 2))
            Assert.Equal(("EQ-002", "Quarterly", 3), (customDue.Worksheet(1).Cell(3, 6).GetString(), customDue.Worksheet(1).Cell(3, 10).GetString(), customDue.Worksheet(1).LastRowUsed().RowNumber()));
        // Row 4 is the second data row, so the plain Excel export holds both seeded records.
        using (var all = Workbook(ctx, 3))
            Assert.Equal(4, all.Worksheet(1).LastRowUsed().RowNumber());
    }

    [Fact]
    public async Task UpdatingACalibrationSetsTheNextDueDateAndWritesHistoryCardAndAuditRows()
    {
        var item = (await Seed())[0];
        using var scope = factory.Services.CreateScope();
        // Signed in as a different user from the seeded creator, to tell the editor apart from the
        // creator in the history card and audit rows.
        using var ctx = PageContext(scope, "Priya Raman", "TRAC_Engineer");

        var page = ctx.Render<EditEquipmentMaster>(p => p.Add(x => x.Id, item.Id));
        // The date pickers are reached only after this tab is opened.
        page.FindAll("[role=tab]").Single(t => t.TextContent.Contains("PM/Calibration")).Click();
        var done = page.FindComponents<RadzenDatePicker<DateTime?>>()[0].Instance;
        await page.InvokeAsync(() => done.ValueChanged.InvokeAsync(Today));
        // ValueChanged stores the date and Change runs the page's handler, which works out the
        // next due date from the frequency.
        await page.InvokeAsync(() => done.Change.InvokeAsync(Today));
        await page.Find("form").SubmitAsync();

        var saved = Saved("EQ-001");
        // Frequency is "1 Month", so doing the work today puts the next due date one month ahead.
        Assert.Equal((Today, Today.AddMonths(1)), (saved.MonthlyCalibrationDate, saved.MonthlyCalibrationDue));
        Assert.Equal(("EQ-001", "Calibration", "Priya Raman"), HistoryCards().Select(c => (c.EquipmentId, c.ActivityType, c.CreatedBy)).Last());
        using var check = factory.Services.CreateScope();
        var audit = check.ServiceProvider.GetRequiredService<Audit_TrailContext>().AuditTrails.AsNoTracking()
            .Where(a => a.SystemName == "PM/Calibration Module" && a.EntryId == item.Id.ToString()).ToList();
        // The audit row compares NewValue with DateTime.ToString() in the current culture, so it
        // must be built the same way.
        Assert.Contains(audit, a => (a.ActionType, a.FieldName, a.NewValue, a.ChangedBy, a.UserRole) == ("Updated", "MonthlyCalibrationDue", Today.AddMonths(1).ToString(), "Priya Raman", "Admin"));
        Assert.Contains(audit, a => (a.FieldName, a.NewValue) == ("CreatedBy", "Asha Patel")); // the editor is not recorded as the creator
    }

    [Fact]
    public async Task DiscardingInEquipmentDetailsClearsEveryDateAndFrequency()
    {
        var item = (await Seed())[0];
        using var scope = factory.Services.CreateScope();
        // Signed in as a manager, a role distinct from the two used in the other tests.
        using var ctx = PageContext(scope, "Priya Raman", "TRAC_Manager");

        var page = ctx.Render<EditEquipmentMasterDetails>(p => p.Add(x => x.Id, item.Id));
        page.FindAll("[role=tab]").Single(t => t.TextContent.Contains("Audit & Extra")).Click();
        // The first drop-down on this tab holds the status.
        await page.InvokeAsync(() => page.FindComponents<RadzenDropDown<string>>()[0].Instance.ValueChanged.InvokeAsync("Discard"));
        await page.Find("form").SubmitAsync();

        var saved = Saved("EQ-001");
        // Discarding also clears the frequency along with the monthly dates checked below.
        Assert.Equal(("Discard", null), (saved.IsActive, saved.Frequency));
        Assert.Null(saved.MonthlyCalibrationDate);
        Assert.Null(saved.MonthlyCalibrationDue);
        var audit = scope.ServiceProvider.GetRequiredService<Audit_TrailContext>().AuditTrails.AsNoTracking()
            .Where(a => a.SystemName == "EquipmentMaster Module" && a.EntryId == item.Id.ToString()).ToList();
        Assert.Contains(audit, a => (a.FieldName, a.NewValue, a.ChangedBy) == ("CreatedBy", "Asha Patel", "Priya Raman")); // the editor is not recorded as the creator
    }

    [Fact]
    public async Task ListButtonsShowTheQrCodeOfTheBareEquipmentNumberAndTheEquipmentView()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var dialog = ctx.Render<RadzenDialog>();
        var page = ctx.Render<EquipmentMasterDetails>();

        // Button 0 of the row opens the QR code dialog.
        page.FindAll("tr").First(r => r.TextContent.Contains("EQ-001")).QuerySelectorAll("button")[0].Click();
        // The code carries the bare equipment number and nothing around it.
        Assert.Equal("EQ-001", dialog.FindComponent<RadzenQRCode>().Instance.Value);
        Assert.NotNull(dialog.Find("svg"));
        dialog.FindAll("button").Single(b => b.TextContent.Contains("Download")).Click();
        // The download hands the equipment number to the JS function as its first argument.
        Assert.Equal("EQ-001", ctx.JSInterop.Invocations["downloadQrSvg"].Single().Arguments[0]);
        dialog.FindAll("button").Single(b => b.TextContent.Contains("Close")).Click();

        // Button 1 opens the detailed view, which prints through window.print.
        page.FindAll("tr").First(r => r.TextContent.Contains("EQ-001")).QuerySelectorAll("button")[1].Click();
        Assert.Contains("Equipment Detailed View - EQ-001", dialog.Markup);
        Assert.Contains("QC Lab", dialog.Markup);
        dialog.FindAll("button").Single(b => b.TextContent.Contains("Print")).Click();
        Assert.Single(ctx.JSInterop.Invocations["window.print"]);
    }

    [Fact]
    public async Task ScanPageShowsTheScannedEquipmentOrNotFoundAndClosesToTheDashboard()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        // Two scan pages are rendered in the same context, one for a seeded number and one for a
        // number that is not there.
        var found = ctx.Render<EquipmentScan>(p => p.Add(x => x.EquipmentNumber, "EQ-002"));
        var missing = ctx.Render<EquipmentScan>(p => p.Add(x => x.EquipmentNumber, "EQ-999"));
        found.WaitForAssertion(() => Assert.Contains("Chiller", found.Markup));
        missing.WaitForAssertion(() => Assert.Contains("Equipment not found", missing.Markup));
        found.FindAll("button").Single(b => b.TextContent.Contains("Close")).Click();

        // bUnit's navigation is a fake, so the page stays rendered after Close and still shows the
        // lab.
        Assert.Contains("Utility", found.Markup);
        Assert.EndsWith("/equipment-home", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task ScannerDialogStartsTheLiveScannerWhichIsServedAsStaticFiles()
    {
        // Built without PageContext since the scanner dialog needs no data services.
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        ctx.Services.AddScoped<SecurityService>();
        ctx.AddAuthorization();

        var dialog = ctx.Render<RadzenDialog>();
        // Discarded rather than awaited, because the dialog task ends only when the dialog closes.
        _ = dialog.InvokeAsync(() => ctx.Services.GetRequiredService<DialogService>().OpenAsync<EquipmentScanOpen>("Scan QR Code"));

        dialog.WaitForAssertion(() => Assert.Single(ctx.JSInterop.Invocations["startLiveQrScanner"]));
        // The dialog's button closes it, and closing stops the scanner.
        dialog.Find("button.rz-button").Click();
        dialog.WaitForAssertion(() => Assert.Single(ctx.JSInterop.Invocations["stopLiveQrScanner"]));
        // The HTTP client goes to the running app, so the scanner scripts are checked as they are
        // served.
        var client = factory.CreateClient();
        Assert.Contains("jsQR", await client.GetStringAsync("/js/jsQR.js"));
        var app = await client.GetStringAsync("/js/app.js");
        Assert.Contains("window.startLiveQrScanner", app);
        Assert.Contains("window.stopLiveQrScanner", app);
        Assert.Contains("/equipment-scan/", app);
        // App.razor must load the QR library for the scanner functions to work.
        Assert.Contains("js/jsQR.js", File.ReadAllText(Path.Combine(AppFactory.ContentRoot, "App.razor")));
    }

    [Fact]
    public async Task HistoryCardsListEditAndExcel()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var dialog = ctx.Render<RadzenDialog>();
        var page = ctx.Render<EquipmentHistoryCards>();

        Assert.Contains("EQ-002", page.Markup);
        // Clicking the split button with no item runs the default export to Excel.
        await page.InvokeAsync(() => page.FindComponent<RadzenSplitButton>().Instance.Click.InvokeAsync(null));
        using (var workbook = Workbook(ctx))
            Assert.Equal(("EquipmentId", "EQ-002"), (workbook.Worksheet(1).Cell(1, 2).GetString(), workbook.Worksheet(1).Cell(2, 2).GetString()));

        // Double-clicking a cell of the row opens its edit dialog.
        page.FindAll("tr").First(r => r.TextContent.Contains("EQ-002")).QuerySelector("td").DoubleClick();
        dialog.Find("input[name=ServiceEngineer]").Change("R. Kumar");
        dialog.Find("form").Submit();

        // Single also shows the edit changed the existing card instead of adding one.
        Assert.Equal(("EQ-002", "R. Kumar"), HistoryCards().Select(c => (c.EquipmentId, c.ServiceEngineer)).Single());
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcelAndTheFileLinkStreamsTheEquipmentFile()
    {
        var items = await Seed();
        var client = factory.CreateClient();

        // The filter is a C# lambda as text and must be escaped in the URL; $select limits the
        // columns to two.
        var csv = await client.GetStringAsync("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/csv(fileName='Equipment')?$filter=" + Uri.EscapeDataString("i => i.LabName == \"Utility\"") + "&$select=EquipmentNumber,LabName");
        var excel = await client.GetAsync("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/excel(fileName='Equipment')");
        var cardsCsv = await client.GetStringAsync("/export/AOL_HistoryCard/equipmenthistorycards/csv?$select=EquipmentId,ActivityType");
        var cardsExcel = await client.GetAsync("/export/AOL_HistoryCard/equipmenthistorycards/excel(fileName='Cards')");
        // The file endpoint is called through a signed-in client.
        var signedIn = factory.CreateSignedInClient("Asha Patel");
        var file = await signedIn.GetAsync($"/api/upload/file/{items[0].Id}");
        var noFile = await signedIn.GetAsync($"/api/upload/file/{items[1].Id}");

        // Lines are split on newline and trimmed so a trailing carriage return does not matter;
        // fields come back quoted.
        Assert.Equal(new[] { "\"EquipmentNumber\",\"LabName\"", "\"EQ-002\",\"Utility\"" }, csv.Trim().Split('\n').Select(l => l.Trim()));
        using (var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync()))
            Assert.Equal(3, workbook.Worksheet(1).LastRowUsed().RowNumber());
        Assert.Equal(new[] { "\"EquipmentId\",\"ActivityType\"", "\"EQ-002\",\"PM\"" }, cardsCsv.Trim().Split('\n').Select(l => l.Trim()));
        Assert.Equal("Cards.xlsx", cardsExcel.Content.Headers.ContentDisposition.FileName);
        // The first record's stored bytes come back unchanged and typed as PDF.
        Assert.Equal(("application/pdf", "%PDF-1.4"), (file.Content.Headers.ContentType.MediaType, await file.Content.ReadAsStringAsync()));
        // The second record has no file, so its link answers 404.
        Assert.Equal(HttpStatusCode.NotFound, noFile.StatusCode);
    }
}
