/*
 * Tests the preventive-maintenance checklist pages and AOL_MASTER_CHECKLISTService with bUnit,
 * backed by the real database contexts of a shared web application factory. Every test except the
 * PM home one calls Seed first. Seed empties the five checklist tables and writes one master with
 * two check points, one equipment link and the executions asked for. PageContext builds a bUnit
 * context that reuses the test scope's checklist context, so rows the pages save are the rows Data
 * later reads back. Data clears the change tracker before reading, so assertions see what was
 * saved rather than what was cached.
 */
using System.Reflection;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

// The approver pick-list of the execution entry reads the users the hosted sync takes from the Azure AD stand-in (https://localhost:5100).
public class PMChecklistTests : IClassFixture<PMChecklistTests.Factory>
{
    /// <summary>
    /// xUnit builds one Factory per test class through IClassFixture, so every test here shares one
    /// app and one database, set up with the "pmchecklists" argument.
    /// </summary>
    public class Factory : AppFactory { public Factory() : base("pmchecklists") { } }

    private readonly Factory factory;

    public PMChecklistTests(Factory factory) => this.factory = factory;

    /// <summary>
    /// The caller disposes the returned context, and the scope must stay alive as long as it does
    /// because its services come from that scope. By default a user is signed in whose name the
    /// seeded executions use as approver.
    /// </summary>
    private BunitContext PageContext(IServiceScope scope, string user = "Asha Patel")
    {
        var ctx = new BunitContext();
        // Loose mode lets Radzen's JS calls return defaults instead of throwing, and it still
        // records invocations, which the PDF test reads back.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        // Registered as a singleton, the scope's context is the one both the pages and Data use,
        // so a page save is visible to the test without a second connection.
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_MASTER_CHECKLISTContext>());
        ctx.Services.AddScoped<AOL_MASTER_CHECKLISTService>();
        // This user service feeds the approver dropdown of the execution entry page from the
        // synced user table.
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_Azure_UserService>());
        ctx.Services.AddScoped<SecurityService>();
        // The signed-in name is what pages write into CreatedBy and PerformedBy, and what the
        // execution list compares with ApprovedBy.
        ctx.AddAuthorization().SetAuthorized(user);
        return ctx;
    }

    // One checklist "CL-01" with two check points, linked to equipment EQ-101; executions as given (approver, status).
    private async Task<(ChecklistMaster Master, ChecklistMasterEquipment Equipment, List<ChecklistExecution> Executions)> Seed(params (string Approver, string Status)[] executions)
    {
        // A separate scope is used and disposed here. The returned entities are only read
        // afterwards for their keys.
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AOL_MASTER_CHECKLISTContext>();
        // Removing details, then executions, then check points, links and masters, and committing
        // once, leaves the tables empty before the new rows go in. Tests can then count rows
        // exactly.
        context.ChecklistExecutionDetails.RemoveRange(context.ChecklistExecutionDetails);
        context.ChecklistExecutions.RemoveRange(context.ChecklistExecutions);
        context.ChecklistItemMasters.RemoveRange(context.ChecklistItemMasters);
        context.ChecklistMasterEquipments.RemoveRange(context.ChecklistMasterEquipments);
        context.ChecklistMasters.RemoveRange(context.ChecklistMasters);
        await context.SaveChangesAsync();

        var master = new ChecklistMaster { ChecklistNumber = "CL-01", ChecklistName = "Chiller PM", Sopnumber = "SOP-7" };
        // Check points are inserted with sequence 2 before sequence 1. Pages that list them in
        // order must therefore sort by SequenceNo, not by insertion or key order.
        var items = new[] { new ChecklistItemMaster { ChecklistMaster = master, SequenceNo = 2, CheckPoints = "Clean the filter" }, new ChecklistItemMaster { ChecklistMaster = master, SequenceNo = 1, CheckPoints = "Check the oil level" } };
        var equipment = new ChecklistMasterEquipment { ChecklistMaster = master, EquipmentCode = "EQ-101", EquipmentName = "Chiller 1", Frequency = "1 Month", NextPmdate = new DateTime(2026, 7, 1) };
        // Each requested execution gets number EX-n from its index and one detail per check point
        // in sequence order. For example, two tuples give EX-1 and EX-2, each with details "obs 1"
        // and "obs 2" marked Completed "Yes".
        var rows = executions.Select((e, i) => new ChecklistExecution
        {
            ChecklistMaster = master, ChecklistMasterEquipment = equipment, ExecutionNumber = $"EX-{i + 1}", PerformedBy = "Marcus Lee", PerformedDate = new DateTime(2026, 6, 1),
            ApprovedBy = e.Approver, ApprovalStatus = e.Status, ExtraText1 = "All fine",
            ChecklistExecutionDetails = items.OrderBy(item => item.SequenceNo).Select(item => new ChecklistExecutionDetail { ChecklistItemMaster = item, Observation = $"obs {item.SequenceNo}", Completed = "Yes" }).ToList()
        }).ToList();
        // The master is not added on its own; EF inserts it through the ChecklistMaster navigation
        // of the items, the equipment and the executions.
        context.AddRange(items);
        context.Add(equipment);
        context.AddRange(rows);
        await context.SaveChangesAsync();
        // After SaveChangesAsync the returned entities carry their database-generated keys, which
        // tests use as route ids.
        return (master, equipment, rows);
    }

    /// <summary>
    /// Polls up to 60 times at 500 ms, so about 30 seconds at most, until the synced user table
    /// holds at least eight rows. On timeout it returns quietly, so a late sync shows up as a
    /// missing dropdown item.
    /// </summary>
    private static async Task WaitForSyncedUsers(IServiceScope scope)
    {
        var context = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
        for (var i = 0; i < 60 && context.AzureAdUsers.Count() < 8; i++) await Task.Delay(500);
    }

    private static AOL_MASTER_CHECKLISTContext Data(IServiceScope scope)
    {
        var context = scope.ServiceProvider.GetRequiredService<AOL_MASTER_CHECKLISTContext>();
        // Without Clear, queries would return entities already tracked by this shared context
        // instead of the values now in the database.
        context.ChangeTracker.Clear();
        return context;
    }

    /// <summary>
    /// When several rows contain the text, the last one is chosen. Clicking its first cell selects
    /// the row in the page's pick grid.
    /// </summary>
    private static void PickRow(IRenderedComponent<IComponent> page, string text) =>
        page.FindAll("tr.rz-data-row").Last(r => r.TextContent.Contains(text)).QuerySelector("td").Click();

    /// <summary>
    /// The dropdown index counts every Radzen dropdown in render order. The item is matched by
    /// trimmed text and clicked without opening the popup.
    /// </summary>
    private static void Pick(IRenderedComponent<IComponent> page, int dropDown, string item) =>
        page.FindAll(".rz-dropdown")[dropDown].QuerySelectorAll(".rz-dropdown-item").First(li => li.TextContent.Trim() == item).Click();

    [Fact]
    public async Task MasterWithTwoItemsIsCreatedAndLinkedToEquipmentButNotWithoutItsNumber()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        // The first submit lacks the checklist number, so it must fail validation. Assert.Single
        // then proves only the seeded master exists.
        var master = ctx.Render<AddChecklistMaster>();
        master.Find("input[name=ChecklistName]").Change("Compressor PM");
        master.Find("form").Submit();
        Assert.Contains("ChecklistNumber is required", master.Markup);
        Assert.Single(Data(scope).ChecklistMasters);
        master.Find("input[name=ChecklistNumber]").Change("CL-02");
        master.Find("form").Submit();

        // A fresh add page is rendered for each check point, and each one selects the CL-02 row
        // before saving.
        foreach (var point in new[] { "Drain the condensate", "Check the belt" })
        {
            var item = ctx.Render<AddChecklistItemMaster>();
            PickRow(item, "CL-02");
            item.Find("textarea[name=CheckPoints]").Change(point);
            item.Find("form").Submit();
        }
        var link = ctx.Render<AddChecklistMasterEquipment>();
        PickRow(link, "CL-02");
        link.Find("input[name=EquipmentCode]").Change("EQ-202");
        link.Find("form").Submit();

        var saved = Data(scope).ChecklistMasters.Include(m => m.ChecklistItemMasters).Include(m => m.ChecklistMasterEquipments).Single(m => m.ChecklistNumber == "CL-02");
        Assert.Equal(("Compressor PM", "Asha Patel"), (saved.ChecklistName, saved.CreatedBy));
        // Order() sorts the check points, so the check does not depend on the order in which they
        // were saved.
        Assert.Equal(new[] { "Check the belt", "Drain the condensate" }, saved.ChecklistItemMasters.Select(i => i.CheckPoints).Order());
        // The form never sets IsMandatory, so this checks the value new check points get by
        // default.
        Assert.All(saved.ChecklistItemMasters, i => Assert.True(i.IsMandatory));
        Assert.Equal("EQ-202", Assert.Single(saved.ChecklistMasterEquipments).EquipmentCode);
    }

    [Fact]
    public async Task MasterIsEditedAndItsDeleteTakesItsItemsLinksAndExecutions()
    {
        // The pending execution with its two details gives the master delete something to remove
        // in every child table.
        var seeded = await Seed(("Asha Patel", "Pending"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        // The dialog host is rendered before the page so that dialogs the page opens appear in its
        // markup.
        var dialogs = ctx.Render<RadzenDialog>();

        var page = ctx.Render<ChecklistMasters>();
        page.Find("tr.rz-data-row td").DoubleClick();
        dialogs.WaitForElement("input[name=ChecklistName]").Change("Chiller PM rev 2");
        dialogs.Find("form").Submit();
        Assert.Equal("Chiller PM rev 2", Data(scope).ChecklistMasters.Single().ChecklistName);

        page.Find("tr.rz-data-row button.rz-danger").Click();
        // The first button of the confirm dialog is the one that confirms.
        dialogs.WaitForElement(".rz-dialog-confirm-buttons").QuerySelectorAll("button")[0].Click();

        // The delete finishes after the dialog closes, so the check is retried until the master is
        // gone.
        page.WaitForAssertion(() => Assert.Empty(Data(scope).ChecklistMasters));
        var context = Data(scope);
        Assert.Empty(context.ChecklistItemMasters);
        Assert.Empty(context.ChecklistMasterEquipments);
        Assert.Empty(context.ChecklistExecutions);
        Assert.Empty(context.ChecklistExecutionDetails);
    }

    [Fact]
    public async Task LinksPageListsEachLinkWithItsChecklistAndItsEditDialogSavesAChange()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var dialogs = ctx.Render<RadzenDialog>();

        var page = ctx.Render<ChecklistMasterEquipments>();
        // The first cell is skipped; the next four must show checklist number and name, then
        // equipment code and name.
        Assert.Equal(new[] { "CL-01", "Chiller PM", "EQ-101", "Chiller 1" }, page.Find("tr.rz-data-row").QuerySelectorAll("td").Skip(1).Take(4).Select(td => td.TextContent.Trim()));
        page.Find("tr.rz-data-row td").DoubleClick();
        dialogs.WaitForElement("input[name=EquipmentName]").Change("Chiller 1A");
        dialogs.Find("form").Submit();

        // The grid reloads after the dialog saves, so the row is checked again until it shows the
        // new name.
        page.WaitForAssertion(() => Assert.Equal(new[] { "CL-01", "Chiller PM", "EQ-101", "Chiller 1A" }, page.Find("tr.rz-data-row").QuerySelectorAll("td").Skip(1).Take(4).Select(td => td.TextContent.Trim())));
        Assert.Equal("Chiller 1A", Data(scope).ChecklistMasterEquipments.Single().EquipmentName);
    }

    [Fact]
    public async Task ExecutionEntrySavesTheCheckPointsPendingForTheApprover()
    {
        await Seed();
        using var scope = factory.Services.CreateScope();
        // The approver dropdown is filled when the page first renders, so the synced users must be
        // present before Render.
        await WaitForSyncedUsers(scope);
        using var ctx = PageContext(scope, "Marcus Lee");
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        var page = ctx.Render<ChecklistExecutionEntry>();
        page.Find("form").Submit();
        Assert.Contains("Equipment is required", page.Markup);
        Pick(page, 0, "EQ-101 - Chiller 1 (Chiller PM)");
        Pick(page, 1, "Daniel Okafor");
        page.Find("input[name=ExecutionNumber]").Change("EX-9");
        // Detail grid rows follow sequence order. Row 0 is "Check the oil level" and gets an
        // observation in its first input; row 1 gets remarks in its second input.
        page.FindAll("table.rz-grid-table tbody tr")[0].QuerySelectorAll("input")[0].Change("Oil at mark");
        page.FindAll("table.rz-grid-table tbody tr")[1].QuerySelectorAll("input")[1].Change("Replaced");
        // The third dropdown on the page is the completion choice of the first detail row. The
        // second row's choice stays unset, as the null below shows.
        Pick(page, 2, "Yes");
        page.Find("form").Submit();

        var saved = Data(scope).ChecklistExecutions.Include(e => e.ChecklistExecutionDetails).ThenInclude(d => d.ChecklistItemMaster).Single();
        Assert.Equal(("EX-9", "Marcus Lee", "Daniel Okafor", "Pending", "Chiller PM"), (saved.ExecutionNumber, saved.PerformedBy, saved.ApprovedBy, saved.ApprovalStatus, Data(scope).ChecklistMasters.Single(m => m.ChecklistId == saved.ChecklistId).ChecklistName));
        // Fields the user never touched are saved as null, not as empty strings.
        Assert.Equal(new (string, string, string, string)[] { ("Check the oil level", "Oil at mark", null, "Yes"), ("Clean the filter", null, "Replaced", null) },
            saved.ChecklistExecutionDetails.OrderBy(d => d.ChecklistItemMaster.SequenceNo).Select(d => (d.ChecklistItemMaster.CheckPoints, d.Observation, d.Remarks, d.Completed)));
        Assert.EndsWith("/checklist-executions", navigation.Uri);
    }

    [Fact]
    public async Task ListShowsThePendingOfTheUserAndOpensOnlyThoseForReview()
    {
        // Three executions: EX-1 is pending for the signed-in user, EX-2 is pending for someone
        // else, and EX-3 is already approved. Only EX-1 passes the Pending filter.
        var seeded = await Seed(("Asha Patel", "Pending"), ("Daniel Okafor", "Pending"), ("Asha Patel", "Approved"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        var page = ctx.Render<ChecklistExecutions>();
        page.FindAll("button").First(b => b.TextContent.Contains("Pending")).Click();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tr.rz-data-row")));
        Assert.Contains("EX-1", page.Find("tr.rz-data-row").TextContent);
        page.FindAll("button").First(b => b.TextContent.Contains("All")).Click();
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tr.rz-data-row").Count));

        // Another approver's row must not open. The page stays put and shows a notification
        // instead.
        page.FindAll("tr.rz-data-row").Single(r => r.TextContent.Contains("EX-2")).QuerySelectorAll("td")[3].DoubleClick();
        Assert.DoesNotContain("edit-checklist-execution", navigation.Uri);
        Assert.Equal("This checklist is not assigned to you.", ctx.Services.GetRequiredService<NotificationService>().Messages.Last().Detail);
        page.FindAll("tr.rz-data-row").Single(r => r.TextContent.Contains("EX-1")).QuerySelectorAll("td")[3].DoubleClick();
        Assert.EndsWith($"/edit-checklist-execution/{seeded.Executions[0].ExecutionId}", navigation.Uri);
        page.FindAll("button").First(b => b.TextContent.Contains("new")).Click();
        Assert.EndsWith("/checklist-execution-entry", navigation.Uri);
    }

    [Fact]
    public async Task ApproverApprovesOrRejectsAndNobodyElseCan()
    {
        // Two pending executions, both assigned to the default user: the first is approved and the
        // second rejected.
        var seeded = await Seed(("Asha Patel", "Pending"), ("Asha Patel", "Pending"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        // A second context signed in as another user shares the same scope and data, but must not
        // see the Approve button.
        using var other = PageContext(scope, "Tom Brennan");

        Assert.DoesNotContain(other.Render<EditChecklistExecution>(p => p.Add(x => x.ExecutionId, seeded.Executions[0].ExecutionId)).FindAll("button"), b => b.TextContent.Contains("Approve"));
        var page = ctx.Render<EditChecklistExecution>(p => p.Add(x => x.ExecutionId, seeded.Executions[0].ExecutionId));
        Assert.Contains("Check the oil level", page.Markup);
        page.Find("textarea[name=Remarks]").Change("Good work");
        page.FindAll("button").First(b => b.TextContent.Contains("Approve")).Click();
        ctx.Render<EditChecklistExecution>(p => p.Add(x => x.ExecutionId, seeded.Executions[1].ExecutionId)).FindAll("button").First(b => b.TextContent.Contains("Reject")).Click();

        var saved = Data(scope).ChecklistExecutions.OrderBy(e => e.ExecutionId).ToList();
        // ApprovedDate is compared by date only, and must be today.
        Assert.Equal(("Approved", "Good work", DateTime.Today), (saved[0].ApprovalStatus, saved[0].Remarks, saved[0].ApprovedDate?.Date));
        // Rejecting keeps the performer and both detail rows of the execution.
        Assert.Equal(("Rejected", "Marcus Lee", 2), (saved[1].ApprovalStatus, saved[1].PerformedBy, Data(scope).ChecklistExecutionDetails.Count(d => d.ExecutionId == saved[1].ExecutionId)));
        Assert.EndsWith("/checklist-executions", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task PMCertificateDownloadsAsPdf()
    {
        var seeded = await Seed(("Asha Patel", "Approved"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        // The download button of the approved row sends the PDF to the browser through JS interop,
        // which the loose mode records.
        ctx.Render<ChecklistExecutions>().FindAll("tr.rz-data-row button").First(b => b.TextContent.Contains("download")).Click();

        var call = ctx.JSInterop.Invocations["downloadFileFromBytes"].Single();
        // The interop arguments are file name, Base64 content and MIME type, in that order.
        var bytes = Convert.FromBase64String((string)call.Arguments[1]);
        var pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(bytes), PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.Import);
        Assert.Equal(($"PM_Certificate_{seeded.Executions[0].ExecutionId}.pdf", "application/pdf"), ((string)call.Arguments[0], (string)call.Arguments[2]));
        Assert.Equal(("PM Certificate", 1), (pdf.Info.Title, pdf.PageCount));
        // Reading the raw bytes as Latin-1 allows a plain text search of the PDF for the embedded
        // font name, written in PDF name syntax where #20 stands for a space.
        Assert.Contains("+Liberation#20Sans", System.Text.Encoding.Latin1.GetString(bytes));
        // An id with no execution gives a null result instead of a document.
        Assert.Null(await scope.ServiceProvider.GetRequiredService<AOL_MASTER_CHECKLISTService>().GeneratePMChecklistCertificatePdf(-1, "Asha Patel"));
    }

    [Fact]
    public async Task ViewPrintsTheExecutionWithItsCheckPointsInOrder()
    {
        var seeded = await Seed(("Daniel Okafor", "Approved"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<ChecklistmasterView>(p => p.Add(x => x.ExecutionId, seeded.Executions[0].ExecutionId));

        // Each row's text runs sequence, check point and observation together with no separator.
        // The rows come in sequence order even though sequence 2 was inserted first.
        Assert.Equal(new[] { "1Check the oil levelobs 1", "2Clean the filterobs 2" }, page.FindAll(".schedule-matrix-table tbody tr").Select(r => r.TextContent));
        Assert.Contains("Chiller PM", page.Find(".checklist-title").TextContent);
        // The next PM date must appear formatted day-month-year with dashes, and the ExtraText1
        // value must appear too.
        foreach (var text in new[] { "EX-1", "SOP-7", "EQ-101", "01-07-2026", "Daniel Okafor", "All fine" }) Assert.Contains(text, page.Markup);
    }

    [Fact]
    public async Task DetailRowsAreAddedEditedAndDeleted()
    {
        var seeded = await Seed(("Asha Patel", "Pending"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var dialogs = ctx.Render<RadzenDialog>();

        // the list hides its Add button (Visible=false): the add dialog is reached by its route
        var add = ctx.Render<AddChecklistExecutionDetail>();
        // The add dialog picks an execution row first and then a check point row, and both clicks
        // go through PickRow.
        PickRow(add, "EX-1");
        PickRow(add, "Clean the filter");
        add.Find("input[name=Observation]").Change("Filter torn");
        add.Find("form").Submit();
        var page = ctx.Render<ChecklistExecutionDetails>();

        page.FindAll("tr.rz-data-row").First(r => r.TextContent.Contains("Filter torn")).QuerySelector("td").DoubleClick();
        dialogs.WaitForElement("input[name=Observation]").Change("Filter replaced");
        dialogs.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Equal(1, Data(scope).ChecklistExecutionDetails.Count(d => d.Observation == "Filter replaced")));

        // Deleting the seeded "obs 1" row must leave the edited new row and "obs 2".
        page.FindAll("tr.rz-data-row").First(r => r.TextContent.Contains("obs 1")).QuerySelector("button.rz-danger").Click();
        dialogs.WaitForElement(".rz-dialog-confirm-buttons").QuerySelectorAll("button")[0].Click();

        page.WaitForAssertion(() => Assert.Equal(new[] { "Filter replaced", "obs 2" }, Data(scope).ChecklistExecutionDetails.Select(d => d.Observation).Order()));
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcelOfEverySet()
    {
        await Seed(("Asha Patel", "Pending"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var service = ctx.Services.GetRequiredService<AOL_MASTER_CHECKLISTService>();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var client = factory.CreateClient();

        // Each export call navigates to an export URL. The test replays that URL through the HTTP
        // client to fetch the file.
        await service.ExportChecklistMastersToExcel(new Query { Filter = "true", Select = "ChecklistNumber,ChecklistName" }, "ChecklistMasters");
        var excel = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        Assert.Equal(("ChecklistMasters.xlsx", "ChecklistNumber", "CL-01"), (excel.Content.Headers.ContentDisposition.FileName, workbook.Worksheet(1).Cell(1, 1).GetString(), workbook.Worksheet(1).Cell(2, 1).GetString()));

        // Expand loads the equipment, and the "as" alias names the CSV column that holds its code.
        await service.ExportChecklistExecutionsToCSV(new Query { Filter = "true", Expand = "ChecklistMasterEquipment", Select = "ExecutionNumber,ChecklistMasterEquipment.EquipmentCode as ChecklistMasterEquipmentEquipmentCode" }, "ChecklistExecutions");
        // Trimming each line removes the carriage returns of CRLF line ends.
        var csv = (await client.GetStringAsync(new Uri(navigation.Uri).PathAndQuery)).Trim().Split('\n').Select(l => l.Trim());
        Assert.Equal(new[] { "\"ExecutionNumber\",\"ChecklistMasterEquipmentEquipmentCode\"", "\"EX-1\",\"EQ-101\"" }, csv);

        // Every entity set must answer both a CSV and an Excel export route, and each file name
        // passed in the URL must come back.
        foreach (var set in new[] { "checklistexecutions", "checklistexecutiondetails", "checklistitemmasters", "checklistmasters", "checklistmasterequipments" })
        {
            Assert.Equal("text/csv", (await client.GetAsync($"/export/AOL_MASTER_CHECKLIST/{set}/csv(fileName='{set}')")).Content.Headers.ContentType.MediaType);
            Assert.Equal($"{set}.xlsx", (await client.GetAsync($"/export/AOL_MASTER_CHECKLIST/{set}/excel(fileName='{set}')")).Content.Headers.ContentDisposition.FileName);
        }
        // A null query still exports rows, as the check point text in the result shows.
        await service.ExportChecklistItemMastersToCSV(null, "Items");
        Assert.Contains("Check the oil level", await client.GetStringAsync(new Uri(navigation.Uri).PathAndQuery));
        await service.ExportChecklistExecutionDetailsToExcel(null, "Details");
        Assert.True((await client.GetAsync(new Uri(navigation.Uri).PathAndQuery)).IsSuccessStatusCode);
    }

    [Fact]
    public void PmHomeReachesEachPmPage()
    {
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Collects every route template declared in the app assembly so the paths the tiles reach
        // can be checked against it.
        var routes = typeof(PMHome).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<RouteAttribute>()).Select(r => r.Template).ToHashSet();

        var page = ctx.Render<PMHome>();
        var reached = new List<string>();
        // Buttons are clicked in render order, and the navigation URI is recorded after each
        // click.
        foreach (var tile in page.FindAll("button"))
        {
            tile.Click();
            reached.Add(new Uri(navigation.Uri).PathAndQuery);
        }

        Assert.Equal(new[] { "/equipment-master-details?dueType=pmdue", "/equipment-master-details?dueType=calibrationdue", "/equipment-master-details?dueType=overdue",
            "/equipment-master-details?dueType=weekly", "/equipment-masters", "/certificates", "/checklist-masters", "/checklist-item-masters",
            "/checklist-master-equipments", "/checklist-execution-entry", "/checklist-executions", "/checklist-execution-details" }, reached);
        // The query string is dropped before checking. The two equipment paths are left out of the
        // route check.
        Assert.All(reached.Select(r => r.Split('?')[0]).Where(r => r != "/equipment-masters" && r != "/equipment-master-details"), r => Assert.Contains(r, routes));
    }
}
