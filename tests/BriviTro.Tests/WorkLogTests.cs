/*
 * Tests the work-log pages (dashboard, list, add, edit, view and delete) by rendering them with
 * bUnit, and tests the export endpoints over HTTP, all against the database behind the shared
 * factory. Each test first calls Seed, which clears the WorkLogs table and inserts a fixed set of
 * rows. Each page is then given a bUnit context whose data and audit services come from a factory
 * scope, so its saves reach that database. Results are read back through new scopes without
 * tracking. Every scope is declared before the context that borrows its services, so the context
 * is disposed first.
 */
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_WORK;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class WorkLogTests : IClassFixture<WorkLogTests.Factory>
{
    /// <summary>
    /// Nested so that xUnit builds one factory for the whole class and every test shares its
    /// database, which is why each test reseeds before it asserts.
    /// </summary>
    public class Factory : AppFactory { public Factory() : base("work") { } }

    /// <summary>
    /// Image bytes used for the seeded photos and for uploads; tests compare stored photo data with
    /// this array byte for byte, and compare the view's img src with its base64 form.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    private readonly Factory factory;

    public WorkLogTests(Factory factory) => this.factory = factory;

    // Two work logs: one with before/after photos, one without; plus one with no category.
    private async Task<List<WorkLog>> Seed()
    {
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AOL_WORKContext>();
        // Clearing first means row counts and list contents depend only on the rows added below,
        // whatever earlier tests left behind.
        context.WorkLogs.RemoveRange(context.WorkLogs);
        var logs = new List<WorkLog>
        {
            new() { WorkType = "Major", WorkCategory = "R&M", WorkDescription = "Chiller pump bearing replaced", WorkStatus = "Completed", UpdatedBy = "Asha Patel",
                    WorkDoneDate = new DateTime(2026, 10, 10), BeforeFileName = "before.png", BeforeFileData = Png, AfterFileName = "after.png", AfterFileData = Png },
            new() { WorkType = "Minor", WorkCategory = "Calibration", WorkDescription = "Balance calibrated", WorkStatus = "In Progress", UpdatedBy = "Priya Raman" },
            new() { WorkType = "Minor", WorkDescription = "Filter cleaned", WorkStatus = "Completed", UpdatedBy = "Priya Raman" },
        };
        context.WorkLogs.AddRange(logs);
        await context.SaveChangesAsync();
        return logs;
    }

    /// <summary>
    /// Loose JS interop records calls such as window.print and downloadFile without any setup. The
    /// two services are registered as singletons taken from the caller's scope, so that scope must
    /// stay alive until the context is disposed. The fake authorization sets the user name and
    /// role; the default is an admin.
    /// </summary>
    private BunitContext PageContext(IServiceScope scope, string user = "Asha Patel", string role = "TRAC_Admin")
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_WORKService>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<Audit_TrailService>());
        ctx.Services.AddScoped<SecurityService>();
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized(user);
        auth.SetRoles(role);
        return ctx;
    }

    /// <summary>
    /// Reads through a new scope with AsNoTracking so the result shows what the database holds, not
    /// an entity cached by the page. It returns null once the row is deleted.
    /// </summary>
    private WorkLog Saved(int id)
    {
        using var scope = factory.Services.CreateScope();
        return scope.ServiceProvider.GetRequiredService<AOL_WORKContext>().WorkLogs.AsNoTracking().SingleOrDefault(w => w.Id == id);
    }

    /// <summary>
    /// EntryId is stored as text, so the id is converted to a string. Ordering by Id gives the rows
    /// in the order they were written.
    /// </summary>
    private List<Models.Audit_Trail.AuditTrail> AuditRows(int id)
    {
        using var scope = factory.Services.CreateScope();
        return scope.ServiceProvider.GetRequiredService<Audit_TrailContext>().AuditTrails.AsNoTracking()
            .Where(a => a.SystemName == "WorkLog Module" && a.EntryId == id.ToString()).OrderBy(a => a.Id).ToList();
    }

    [Fact]
    public async Task DashboardCountsByCategoryAndUserAndLinksToTheList()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        var page = ctx.Render<WorkHome>();

        // Maps each metric label to the text of the element after it. The expected counts follow
        // from the seeded categories: R&M, Calibration and one row with no category give a total
        // of 3, one per named category and 0 for QMS.
        var metrics = page.FindAll(".metric-label").ToDictionary(e => e.TextContent, e => e.NextElementSibling.TextContent);
        Assert.Equal(("3", "1", "1", "0"), (metrics["Total Work"], metrics["Routine Maintenance"], metrics["PM / Calibration"], metrics["QMS"]));
        // Each strip is checked as name plus badge count: the user with two seeded rows comes
        // before the user with one.
        Assert.Equal(new[] { "Priya Raman2", "Asha Patel1" }, page.FindAll(".user-strip").Select(e => e.QuerySelector("span").TextContent + e.QuerySelector(".badge-pill").TextContent));
        page.FindAll(".user-strip")[0].Click();
        // The space in the user name is sent as %20.
        Assert.EndsWith("/work-logs?user=Priya%20Raman", navigation.Uri);
        page.FindAll("button").First(b => b.TextContent.Contains("Routine Maintenance")).Click();
        // The & in R&M is escaped as %26, so the query string keeps the whole category as one
        // filter value.
        Assert.EndsWith("/work-logs?filter=R%26M", navigation.Uri);
    }

    [Fact]
    public async Task WorkLogsListFiltersByCategoryOrUserFromTheLink()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        // Both renders share one context, and each reads the query string current at the time it
        // is rendered.
        navigation.NavigateTo("/work-logs?filter=R%26M");
        var byCategory = ctx.Render<WorkLogs>();
        navigation.NavigateTo("/work-logs?user=Priya%20Raman");
        var byUser = ctx.Render<WorkLogs>();

        Assert.Contains("Chiller pump bearing replaced", byCategory.Markup);
        Assert.DoesNotContain("Balance calibrated", byCategory.Markup);
        Assert.Contains("Balance calibrated", byUser.Markup);
        Assert.Contains("Filter cleaned", byUser.Markup);
        Assert.DoesNotContain("Chiller pump", byUser.Markup);
    }

    [Fact]
    public async Task AddWorkLogSavesItWithPhotosAndWritesCreateAuditRows()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<AddWorkLog>();
        var dropDowns = page.FindComponents<RadzenDropDown<string>>();
        // The drop-downs are addressed by position (type, category, status). ValueChanged is
        // invoked through page.InvokeAsync so it runs on the renderer's dispatcher.
        await page.InvokeAsync(() => dropDowns[0].Instance.ValueChanged.InvokeAsync("Minor"));
        await page.InvokeAsync(() => dropDowns[1].Instance.ValueChanged.InvokeAsync("Kaizen"));
        await page.InvokeAsync(() => dropDowns[2].Instance.ValueChanged.InvokeAsync("Completed"));
        page.Find("textarea[name=WorkDescription]").Change("Air dryer drain relocated");
        var uploads = page.FindComponents<InputFile>();
        // The first file input holds the before photo and the second the after photo.
        uploads[0].UploadFiles(InputFileContent.CreateFromBinary(Png, "before.png", contentType: "image/png"));
        uploads[1].UploadFiles(InputFileContent.CreateFromBinary(Png, "after.png", contentType: "image/png"));
        await page.Find("form").SubmitAsync();

        using var check = factory.Services.CreateScope();
        var saved = check.ServiceProvider.GetRequiredService<AOL_WORKContext>().WorkLogs.AsNoTracking().Single(w => w.WorkDescription == "Air dryer drain relocated");
        // UpdatedBy is expected to be the signed-in user, not a value entered in the form.
        Assert.Equal(("Minor", "Kaizen", "Completed", "Asha Patel", "before.png", "after.png"), (saved.WorkType, saved.WorkCategory, saved.WorkStatus, saved.UpdatedBy, saved.BeforeFileName, saved.AfterFileName));
        Assert.Equal(Png, saved.BeforeFileData);
        Assert.Equal(Png, saved.AfterFileData);
        var rows = AuditRows(saved.Id);
        // A created record has no old value, so the category row pairs null with the new value.
        Assert.Contains(rows, r => (r.FieldName, r.OldValue, r.NewValue) == ("WorkCategory", null, "Kaizen"));
        Assert.All(rows, r => Assert.Equal(("CREATE", "Asha Patel"), (r.ActionType, r.ChangedBy)));
    }

    [Fact]
    public async Task EditWorkLogSavesTheChangeAndWritesUpdateAuditRows()
    {
        var log = (await Seed())[0];
        using var scope = factory.Services.CreateScope();
        // A different user with the manager role, so the UPDATE rows can be checked against this
        // name.
        using var ctx = PageContext(scope, "Daniel Okafor", "TRAC_Manager");

        var page = ctx.Render<EditWorkLog>(p => p.Add(x => x.Id, log.Id));
        // FindComponent returns the first string drop-down, which is expected to hold the status;
        // it changes from Completed.
        await page.InvokeAsync(() => page.FindComponent<RadzenDropDown<string>>().Instance.ValueChanged.InvokeAsync("In Progress"));
        await page.Find("form").SubmitAsync();

        var saved = Saved(log.Id);
        var rows = AuditRows(log.Id);
        Assert.Equal(("In Progress", "Chiller pump bearing replaced"), (saved.WorkStatus, saved.WorkDescription));
        // The photo must survive an edit in which no file was uploaded.
        Assert.Equal(Png, saved.BeforeFileData);
        Assert.Contains(rows, r => (r.ActionType, r.FieldName, r.OldValue, r.NewValue, r.ChangedBy) == ("UPDATE", "WorkStatus", "Completed", "In Progress", "Daniel Okafor"));
        Assert.Equal(saved.UpdatedBy, rows.Single(r => r.FieldName == "UpdatedBy").NewValue);
    }

    [Fact]
    public async Task EditWorkLogShowsCannotSaveWhenTheDatabaseRefusesTheValue()
    {
        var log = (await Seed())[1];
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<EditWorkLog>(p => p.Add(x => x.Id, log.Id));
        // A WorkType longer than the database accepts forces the save to fail. The row must keep
        // its old value and get no audit rows.
        page.Find("input[name=WorkType]").Change("Major overhaul of the chiller");
        await page.Find("form").SubmitAsync();

        Assert.Contains("Cannot save WorkLog", page.Markup);
        Assert.Equal("Minor", Saved(log.Id).WorkType);
        Assert.Empty(AuditRows(log.Id));
    }

    [Fact]
    public async Task WorkViewShowsTheWorkLogWithItsPhotosAndPrints()
    {
        var log = (await Seed())[0];
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        // The entity is passed in directly as the workLog parameter, not loaded by id.
        var page = ctx.Render<WorkView>(p => p.Add(x => x.workLog, log));
        page.FindAll("button").Single(b => b.TextContent.Contains("Print")).Click();

        Assert.Contains("Chiller pump bearing replaced", page.Markup);
        Assert.Contains("10/10/2026", page.Markup);
        // Both photos carry the same data, so Distinct leaves one URI, and the count on the next
        // line confirms two images.
        Assert.Equal(new[] { "data:image/png;base64," + Convert.ToBase64String(Png) }, page.FindAll("img").Select(i => i.GetAttribute("src")).Distinct());
        Assert.Equal(2, page.FindAll("img").Count);
        Assert.Single(ctx.JSInterop.Invocations["window.print"]);
    }

    [Fact]
    public async Task DeleteIsOfferedToAdminAndManagerOnlyAndRemovesTheWorkLog()
    {
        var log = (await Seed())[0];
        using var scope = factory.Services.CreateScope();
        // Two contexts built from one scope: a plain user, who must see no delete buttons, and a
        // manager, who sees one per seeded row.
        using var userCtx = PageContext(scope, "Tom Brennan", "TRAC_User");
        using var ctx = PageContext(scope, "Daniel Okafor", "TRAC_Manager");

        Assert.Empty(userCtx.Render<WorkLogs>().FindAll("button.rz-danger"));
        // The dialog host is rendered in the same context so the confirmation opened by the delete
        // button appears in it.
        var dialog = ctx.Render<RadzenDialog>();
        var page = ctx.Render<WorkLogs>();
        Assert.Equal(3, page.FindAll("button.rz-danger").Count);
        page.FindAll("button.rz-danger")[0].Click();
        dialog.FindAll("button").First(b => b.TextContent.Contains("Ok")).Click();

        // WaitForAssertion retries because the row leaves the list only after the confirmed delete
        // finishes asynchronously.
        page.WaitForAssertion(() => Assert.DoesNotContain("Chiller pump", page.Markup));
        Assert.Null(Saved(log.Id));
    }

    [Fact]
    public async Task ExportButtonDownloadsAnExcelFileOfTheListedWorkLogs()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/work-logs?filter=R%26M");
        var page = ctx.Render<WorkLogs>();
        // Invoking Click with null triggers the split button's main action, the Excel export.
        await page.InvokeAsync(() => page.FindComponent<RadzenSplitButton>().Instance.Click.InvokeAsync(null));

        // downloadFile receives the file name in argument 0 and the workbook bytes in argument 2.
        var download = ctx.JSInterop.Invocations["downloadFile"].Single().Arguments;
        using var workbook = new XLWorkbook(new MemoryStream((byte[])download[2]));
        var sheet = workbook.Worksheet(1);
        Assert.Equal("WorkLogs.xlsx", download[0]);
        // One header row plus the single R&M row gives 2 as the last used row.
        Assert.Equal(2, sheet.LastRowUsed().RowNumber());
        Assert.Equal("WorkDescription", sheet.Cell(1, 4).GetString());
        Assert.Equal("Chiller pump bearing replaced", sheet.Cell(2, 4).GetString());
        // Binary photo columns are expected to be left out of the exported header.
        Assert.DoesNotContain(sheet.Row(1).CellsUsed(), c => c.GetString().EndsWith("FileData"));
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcelFiles()
    {
        await Seed();
        // A real HTTP client, so routing and the export controllers run without bUnit.
        var client = factory.CreateClient();

        // The filter is a lambda expression sent as an escaped string, and $select limits the CSV
        // to two columns.
        var csv = await client.GetStringAsync("/export/AOL_WORK/worklogs/csv(fileName='WorkLogs')?$filter=" + Uri.EscapeDataString("i => i.WorkCategory == \"R&M\"") + "&$select=WorkCategory,BeforeFileName");
        var excel = await client.GetAsync("/export/AOL_WORK/worklogs/excel(fileName='WorkLogs')");

        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        // Values are quoted, and each line is trimmed to remove any carriage return left after
        // splitting on newlines.
        Assert.Equal(new[] { "\"WorkCategory\",\"BeforeFileName\"", "\"R&M\",\"before.png\"" }, csv.Trim().Split('\n').Select(l => l.Trim()));
        Assert.Equal("WorkLogs.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        // With no filter, the header plus the three seeded rows gives 4 as the last used row.
        Assert.Equal(4, workbook.Worksheet(1).LastRowUsed().RowNumber());
    }
}
