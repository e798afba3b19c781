/*
 * Tests the audit-trail and synced-user features against the real host, which a class-wide factory
 * starts with databases of its own. Page tests render Blazor components in a bUnit context whose
 * data services are the host scope's own instances, registered as singletons, so whatever a page
 * saves can be read back through the same scope. Users come only from the hosted sync that runs at
 * host start, so user tests first wait for that table to fill. Audit tests replace the whole audit
 * table before rendering, so their expected rows do not depend on earlier tests in the class.
 * Export tests follow the navigation the service makes and fetch that URL through the host's HTTP
 * client.
 */
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.Audit_Trail;
using BriviTro.Models.LANRAVEX_Azure_User;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

// The sync test reads users from the Azure AD / Graph stand-in running on https://localhost:5100 (stubs/AzureAd).
public class AuditTrailTests : IClassFixture<AuditTrailTests.Factory>
{
    /// <summary>
    /// Gives this class a fixture of its own, so its databases carry the "audit" part in their
    /// names and are dropped once every test here has finished.
    /// </summary>
    public class Factory : AppFactory { public Factory() : base("audit") { } }

    private readonly Factory factory;

    public AuditTrailTests(Factory factory) => this.factory = factory;

    /// <summary>
    /// Builds a bUnit context on the given host scope: the audit context, user service and HTTP
    /// context accessor are shared with that scope, while the audit and security services are built
    /// by the bUnit container on top of them. Loose JS interop lets Radzen's script calls pass
    /// without setup, and a signed-in user is set so that pages reading the current name find one.
    /// </summary>
    private BunitContext PageContext(IServiceScope scope)
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        // A singleton registration hands the host scope's context to the page, so the test reads
        // through the same context that the page writes through.
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<Audit_TrailContext>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>());
        ctx.Services.AddScoped<Audit_TrailService>();
        ctx.Services.AddScoped<SecurityService>();
        ctx.AddAuthorization().SetAuthorized("Asha Patel");
        return ctx;
    }

    // The hosted AzureAdSyncService fills the table once at start (in one SaveChanges).
    private async Task<List<AzureAdUser>> SyncedUsers(IServiceScope scope)
    {
        var context = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
        // Polls up to 60 times at 500 ms, about 30 seconds, until the sync has written anything;
        // the sync writes all users in one SaveChanges, so the first non-empty read already holds
        // the full list. If the wait runs out, the list comes back empty and the callers' Single
        // or First fails.
        for (var i = 0; i < 60 && !context.AzureAdUsers.Any(); i++) await Task.Delay(500);
        return context.AzureAdUsers.AsNoTracking().OrderBy(u => u.Id).ToList();
    }

    private async Task AddAuditRows(params AuditTrail[] rows)
    {
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<Audit_TrailContext>();
        // Clears every earlier row first, so each test sees exactly the rows it passes, whatever
        // other tests in the class wrote.
        context.AuditTrails.RemoveRange(context.AuditTrails);
        context.AuditTrails.AddRange(rows);
        await context.SaveChangesAsync();
    }

    [Fact]
    public async Task SyncFillsUsersFromAzureAdAndASecondRunUpdatesThem()
    {
        using var scope = factory.Services.CreateScope();
        var users = await SyncedUsers(scope);
        var asha = users.Single(u => u.UserPrincipalName == "asha.patel@brivitro.local");
        var context = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
        // Changes the department directly in the database, bypassing the change tracker, so the
        // second sync has a difference to overwrite; the asha object read earlier without tracking
        // keeps the first run's values for the asserts below.
        await context.AzureAdUsers.Where(u => u.Id == asha.Id).ExecuteUpdateAsync(s => s.SetProperty(u => u.Department, "Old"));

        // The second run must update rows in place rather than add them: the returned count and
        // the row total both stay at the first run's number, and the department goes back to the
        // directory's value.
        var count = await scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>().SyncAzureAdUsersAsync();

        var after = context.AzureAdUsers.AsNoTracking().ToList();
        Assert.Equal("Asha Patel", asha.DisplayName);
        Assert.Equal("asha.patel@brivitro.local", asha.Email);
        Assert.Equal(users.Count, count);
        Assert.Equal(users.Count, after.Count);
        Assert.Equal("Engineering & Maintenance", after.Single(u => u.Id == asha.Id).Department);
    }

    [Fact]
    public async Task EditAzureAdUserSavesTheChange()
    {
        using var scope = factory.Services.CreateScope();
        var user = (await SyncedUsers(scope)).First();
        using var ctx = PageContext(scope);

        // Only the mobile phone is changed on the edit page; the display name must survive the
        // submit unchanged.
        var page = ctx.Render<EditAzureAdUser>(p => p.Add(x => x.Id, user.Id));
        page.Find("input[name=MobilePhone]").Change("+1 555 0100");
        page.Find("form").Submit();

        var saved = await scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>().GetAzureAdUserById(user.Id);
        Assert.Equal("+1 555 0100", saved.MobilePhone);
        Assert.Equal(user.DisplayName, saved.DisplayName);
    }

    [Fact]
    public async Task AzureAdUsersPageListsTheUsersAndItsEditDialogSavesAChange()
    {
        using var scope = factory.Services.CreateScope();
        var user = (await SyncedUsers(scope)).First();
        using var ctx = PageContext(scope);
        // The dialog host is rendered before the page so that the edit dialog opened by the
        // double-click has somewhere to render; the dialog's inputs are then found through it, not
        // through the page.
        var dialogs = ctx.Render<RadzenDialog>();

        var page = ctx.Render<AzureAdUsers>();
        // Double-clicking the first cell of the row whose text holds the user's e-mail opens the
        // edit dialog for that user.
        page.FindAll("tr.rz-data-row").Single(r => r.TextContent.Contains(user.Email)).QuerySelector("td").DoubleClick();
        dialogs.WaitForElement("input[name=Department]").Change("Site Services");
        dialogs.Find("form").Submit();

        // The grid must show the new department once the dialog closes, and the stored row must
        // hold it with the display name unchanged.
        page.WaitForAssertion(() => Assert.Contains("Site Services", page.FindAll("tr.rz-data-row").Single(r => r.TextContent.Contains(user.Email)).TextContent));
        var saved = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>().AzureAdUsers.AsNoTracking().Single(u => u.Id == user.Id);
        Assert.Equal(("Site Services", user.DisplayName), (saved.Department, saved.DisplayName));
    }

    [Fact]
    public async Task AuditTrailsPageListsAndSearchesRows()
    {
        // Two rows from different people and systems: searching for one person's name must hide
        // the other row's new value, "Closed".
        await AddAuditRows(
            new AuditTrail { EntryId = "12", ActionType = "UPDATE", FieldName = "WorkStatus", OldValue = "Open", NewValue = "Closed", ChangedBy = "Asha Patel", SystemName = "WorkLog Module" },
            new AuditTrail { EntryId = "7", ActionType = "CREATE", FieldName = "Title", NewValue = "Pump calibration", ChangedBy = "Priya Raman", SystemName = "PM/Calibration Certficate" });
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<AuditTrails>();
        Assert.Contains("Pump calibration", page.Markup);
        Assert.Contains("Closed", page.Markup);

        // The grid reloads after the search input, so the assertion below waits for the other row
        // to disappear.
        page.Find("input[aria-label='Search by all string columns']").Input("Priya");

        page.WaitForAssertion(() => Assert.DoesNotContain("Closed", page.Markup));
        Assert.Contains("Pump calibration", page.Markup);
    }

    [Fact]
    public async Task ExportGivesExcelAndCsvFilesOfTheAuditTrail()
    {
        await AddAuditRows(new AuditTrail { EntryId = "12", ActionType = "UPDATE", FieldName = "WorkStatus", OldValue = "Open", NewValue = "Closed", ChangedBy = "Asha Patel", SystemName = "WorkLog Module" });
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var client = factory.CreateClient();

        var page = ctx.Render<AuditTrails>();
        // Clicking Export navigates the bUnit NavigationManager to the export URL, and the test
        // fetches that path from the host to get the file. The CSV export is then started on the
        // service directly, with Filter "true" to keep every row and Select to keep three columns.
        page.FindAll("button").First(b => b.TextContent.Contains("Export")).Click();
        var excel = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);
        await ctx.Services.GetRequiredService<Audit_TrailService>().ExportAuditTrailsToCSV(new Query { Filter = "true", Select = "EntryId,FieldName,NewValue" }, "AuditTrails");
        var csv = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);

        // EntryId heads column 1 and row 2, column 6 holds the NewValue "Closed"; each CSV line is
        // trimmed before comparing, so line-end characters do not matter.
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        var sheet = workbook.Worksheet(1);
        Assert.Equal("AuditTrails.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        Assert.Equal("EntryId", sheet.Cell(1, 1).GetString());
        Assert.Equal("Closed", sheet.Cell(2, 6).GetString());
        Assert.Equal(new[] { "\"EntryId\",\"FieldName\",\"NewValue\"", "\"12\",\"WorkStatus\",\"Closed\"" }, (await csv.Content.ReadAsStringAsync()).Trim().Split('\n').Select(l => l.Trim()));
    }

    [Fact]
    public async Task TrackAuditAsyncWritesOneRowPerChangedFieldOrPerSetFieldOnCreate()
    {
        using var scope = factory.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<Audit_TrailService>();
        // The two versions of user 41 differ only in Email and Department, so the update must log
        // exactly those two fields, in that order, each with its old and new value.
        var old = new AzureAdUser { Id = 41, DisplayName = "Ravi Kumar", Email = "ravi@old.local", Department = "Engineering & Maintenance" };
        var changed = new AzureAdUser { Id = 41, DisplayName = "Ravi Kumar", Email = "ravi@new.local", Department = "Quality Assurance" };

        await service.TrackAuditAsync(old, changed, "UPDATE", "Asha Patel", "Admin", "WorkLog Module", "41");
        // With no old object the call counts as a create, and the expected rows are Id,
        // DisplayName and SyncedOn, each with a null OldValue.
        await service.TrackAuditAsync(null, new AzureAdUser { Id = 42, DisplayName = "Lena Fischer" }, "CREATE", "Asha Patel", "Admin", "WorkLog Module", "42");

        // The dynamic LINQ filter matches only this test's two entry ids, and ordering by Id
        // returns the field rows in the order they were written.
        var rows = (await service.GetAuditTrails(new Query { Filter = "i => i.EntryId == \"41\" || i.EntryId == \"42\"", OrderBy = "Id" })).ToList();
        var update = rows.Where(r => r.EntryId == "41").ToList();
        Assert.Equal(new[] { "Email", "Department" }, update.Select(r => r.FieldName));
        Assert.Equal(("ravi@old.local", "ravi@new.local"), (update[0].OldValue, update[0].NewValue));
        // Every update row carries the action type, the user, the role and the system passed in,
        // plus the name of the machine running the test.
        Assert.All(update, r => Assert.Equal(("UPDATE", "Asha Patel", "Admin", "WorkLog Module", Environment.MachineName), (r.ActionType, r.ChangedBy, r.UserRole, r.SystemName, r.MachineName)));
        // Timestamps are compared against UTC now, allowing up to an hour.
        Assert.All(rows, r => Assert.True(r.EventTimestamp > DateTime.UtcNow.AddHours(-1)));
        Assert.Equal(new[] { "Id", "DisplayName", "SyncedOn" }, rows.Where(r => r.EntryId == "42").Select(r => r.FieldName));
        Assert.All(rows.Where(r => r.EntryId == "42"), r => Assert.Equal(("CREATE", null), (r.ActionType, r.OldValue)));
    }
}
