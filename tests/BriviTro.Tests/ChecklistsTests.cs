/*
 * Runs the same UI tests over seven checklist list pages, driven by the Checklists table that maps
 * each key to its page type, entity set, status property, export format and record builder. xUnit
 * builds a new instance per test, so the constructor clears all seven tables in the fixture's
 * context and then hands that same context instance to bUnit, letting the rendered page and the
 * assertions work through one context. Each test seeds two records, renders the page under a
 * dialog host, acts on the markup, then checks the markup and the rows reread from the database.
 * Two facts cover the HTTP export endpoints and a save the database refuses.
 */
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

/// <summary>
/// Deriving from BunitContext puts Render, JSInterop and Services on the test instance itself, and
/// they are rebuilt for every test.
/// </summary>
public class ChecklistsTests : BunitContext, IClassFixture<ChecklistsTests.Factory>
{
    /// <summary>
    /// One instance serves every test of this class, so data left by one test stays visible to the
    /// next unless the constructor clears it.
    /// </summary>
    public class Factory : AppFactory { public Factory() : base("checklists") { } }

    // One line per checklist: its list page, its table, the name of its status column, its export (Value of the split button item) and a record.
    public record Checklist(Type List, Func<AOL_Checklist2Context, IQueryable<object>> Set, string Status, string Export, Func<string, string, object> Row);

    /// <summary>
    /// Read once when the class loads, so every seeded record of a run carries the same date, with
    /// the time at midnight.
    /// </summary>
    private static readonly DateTime Today = DateTime.Today;

    /// <summary>
    /// Get reads the Status entry by reflection, so it must match the entity's property name
    /// exactly, and the spellings differ between sets (AprovalStatus, ApprovalStatus,
    /// ApproveStatus); Export chooses both the menu item and the JS call the export test expects.
    /// </summary>
    public static readonly Dictionary<string, Checklist> Checklists = new()
    {
        ["air"] = new(typeof(AirCompressorChecklists), db => db.AirCompressorChecklists, "AprovalStatus", "xlsx", (remark, status) => new AirCompressorChecklist { ChecklistDate = Today, ChecklistType = "Daily", CompressorId = "AUR/ENG/CAG/01", Remark = remark, AprovalStatus = status, DoneDatetime = Today }),
        ["dg"] = new(typeof(DgDailyChecklists), db => db.DgDailyChecklists, "ApprovalStatus", "xlsx", (remark, status) => new DgDailyChecklist { ChecklistDate = Today, ChecklistType = "Daily", Remark = remark, ApprovalStatus = status, DoneDatetime = Today }),
        ["firealarm"] = new(typeof(FireAlarmSystemChecklists), db => db.FireAlarmSystemChecklists, "ApprovalStatus", "pdf", (remark, status) => new FireAlarmSystemChecklist { ChecklistDate = Today, Location = "F-BLOCK GF", Remark = remark, ApprovalStatus = status, DoneDatetime = Today }),
        ["pump"] = new(typeof(FireHydrantPumpCriticalLogs), db => db.FireHydrantPumpCriticalLogs, "ApprovalStatus", "pdf", (remark, status) => new FireHydrantPumpCriticalLog { LogDate = Today, EquipmentName = "Jockey pump", Remark = remark, ApprovalStatus = status, DoneDatetime = Today }),
        ["hydrant"] = new(typeof(FireHydrantSystemChecklists), db => db.FireHydrantSystemChecklists, "ApprovalStatus", "pdf", (remark, status) => new FireHydrantSystemChecklist { ChecklistDate = Today, Remark = remark, ApprovalStatus = status, DoneDatetime = Today }),
        ["ln2"] = new(typeof(Ln2TankDailyChecklists), db => db.Ln2TankDailyChecklists, "ApprovalStatus", "pdf", (remark, status) => new Ln2TankDailyChecklist { ChecklistDate = Today, Location = "QC", Remark = remark, ApprovalStatus = status, DoneDatetime = Today }),
        ["ups"] = new(typeof(UpsDailyChecklists), db => db.UpsDailyChecklists, "ApproveStatus", "xlsx", (remark, status) => new UpsDailyChecklist { ChecklistDate = Today, Location = "C Block Basement", Remark = remark, ApproveStatus = status, DoneDatetime = Today }),
    };

    public static TheoryData<string> All => new(Checklists.Keys);
    /// <summary>
    /// Every key but ups; only PendingShowsOnlyPendingRecords uses it, so that test runs six times
    /// while the other theories run seven.
    /// </summary>
    public static TheoryData<string> WithPending => new(Checklists.Keys.Where(k => k != "ups"));

    private readonly Factory factory;
    private readonly IServiceScope scope;
    private readonly AOL_Checklist2Context db;

    public ChecklistsTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        db = scope.ServiceProvider.GetRequiredService<AOL_Checklist2Context>();
        // RemoveRange enumerates each set's query and marks every row deleted, and the single
        // SaveChanges then removes them all, so each test starts from empty tables.
        foreach (var checklist in Checklists.Values) db.RemoveRange(checklist.Set(db));
        db.SaveChanges();

        // The page receives this very context instance, so its writes and the test's reads share
        // one change tracker, which Seed and Rows clear to see database values.
        Services.AddSingleton(db);
        Services.AddScoped<LANRAVEX_Checklist2Service>();
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        // The page runs as an authorized user in the TRAC_Admin role.
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
        // Loose mode returns defaults for JS calls no test set up, such as Radzen's, while still
        // recording every invocation for the export test to inspect.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    protected override void Dispose(bool disposing)
    {
        // The scope owns the context taken from it, so disposing it ends that context together
        // with the test.
        scope.Dispose();
        base.Dispose(disposing);
    }

    // Two records: "alpha" pending, "bravo" approved.
    private void Seed(Checklist checklist)
    {
        // Only remark and status differ, so tests find a record by its remark and the Pending
        // filter can tell the two apart.
        db.AddRange(checklist.Row("alpha", "Pending"), checklist.Row("bravo", "Approved"));
        db.SaveChanges();
        // Detaching the seeded instances makes the page load fresh entities instead of reusing
        // these.
        db.ChangeTracker.Clear();
    }

    private List<object> Rows(Checklist checklist)
    {
        // A tracked entity keeps its in-memory values when a query returns its row again, so the
        // tracker is cleared first to read what the page actually saved.
        db.ChangeTracker.Clear();
        return checklist.Set(db).ToList();
    }

    /// <summary>
    /// Reads a property by name through reflection; a name the type lacks makes GetProperty return
    /// null and the call throw NullReferenceException.
    /// </summary>
    private static object Get(object row, string property) => row.GetType().GetProperty(property).GetValue(row);

    // The list page with the dialog host of the layout, so that its Add/Edit/Confirm dialogs render.
    private IRenderedComponent<Bunit.Rendering.ContainerFragment> RenderList(Checklist checklist) =>
        Render(b => { b.OpenComponent<RadzenDialog>(0); b.CloseComponent(); b.OpenComponent(1, checklist.List); b.CloseComponent(); });

    /// <summary>
    /// Runs once for each key in Checklists.
    /// </summary>
    [Theory, MemberData(nameof(All))]
    public void ListShowsTheRecordsAndSearchNarrowsThem(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        var page = RenderList(checklist);
        Assert.Contains("alpha", page.Markup);
        Assert.Contains("bravo", page.Markup);

        // A partial remark; the grid re-renders after the input, so the absence of alpha is
        // awaited before bravo is checked.
        page.Find("input[placeholder='Search ...']").Input("brav");

        page.WaitForAssertion(() => Assert.DoesNotContain("alpha", page.Markup));
        Assert.Contains("bravo", page.Markup);
    }

    /// <summary>
    /// Matches the trimmed label inside .rz-button-text rather than the whole button text, so icons
    /// in the button don't interfere; First throws if no such button is rendered.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<Bunit.Rendering.ContainerFragment> page, string text) =>
        page.FindAll("button").First(b => b.QuerySelector(".rz-button-text")?.TextContent.Trim() == text);

    private static void SubmitDialog(IRenderedComponent<Bunit.Rendering.ContainerFragment> page)
    {
        page.Find(".rz-dialog form").Submit();
        // Waiting until no dialog element remains makes the caller's database reads happen only
        // after the dialog has closed.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".rz-dialog")));
    }

    [Theory, MemberData(nameof(WithPending))]
    public void PendingShowsOnlyPendingRecords(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        var page = RenderList(checklist);

        // Of the two seeded records only alpha is Pending, so bravo must disappear and alpha must
        // stay.
        Button(page, "Pending").Click();

        page.WaitForAssertion(() => Assert.DoesNotContain("bravo", page.Markup));
        Assert.Contains("alpha", page.Markup);
    }

    [Theory, MemberData(nameof(All))]
    public void AddDialogSavesAPendingRecordAndTheListShowsIt(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        var page = RenderList(checklist);

        Button(page, "Add").Click();
        // WaitForElement is needed because the dialog opens after the click; only the remark is
        // filled and the other fields keep their defaults.
        page.WaitForElement(".rz-dialog input[name=Remark]").Change("charlie");
        SubmitDialog(page);

        // Single fails if the add saved no record with this remark or more than one.
        var added = Rows(checklist).Single(r => (string)Get(r, "Remark") == "charlie");
        // The dialog is expected to set Pending by itself; the status is read through the set's
        // own property name.
        Assert.Equal("Pending", Get(added, checklist.Status));
        page.WaitForAssertion(() => Assert.Contains("charlie", page.Markup));
    }

    [Theory, MemberData(nameof(All))]
    public void EditDialogApprovesTheRecord(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        var page = RenderList(checklist);

        // A double click on the first cell of alpha's data row opens the edit dialog.
        page.FindAll("tr.rz-data-row").First(tr => tr.TextContent.Contains("alpha")).QuerySelector("td").DoubleClick();
        page.WaitForElements(".rz-dialog li").First(li => li.TextContent.Trim() == "Approved").Click();
        SubmitDialog(page);

        var edited = Rows(checklist).Single(r => (string)Get(r, "Remark") == "alpha");
        Assert.Equal("Approved", Get(edited, checklist.Status));
        // Approving is expected to stamp ReviewedDatetime as well.
        Assert.NotNull(Get(edited, "ReviewedDatetime"));
    }

    [Theory, MemberData(nameof(All))]
    public void DeleteAfterConfirmRemovesTheRecord(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        var page = RenderList(checklist);

        // The first row mentioning alpha holds the delete button; Ok confirms in the dialog host
        // that RenderList renders.
        page.FindAll("tr").First(tr => tr.TextContent.Contains("alpha")).QuerySelector("button.rz-danger").Click();
        Button(page, "Ok").Click();

        page.WaitForAssertion(() => Assert.DoesNotContain("alpha", page.Markup));
        // Only bravo's record may remain in the table.
        Assert.Equal(new object[] { "bravo" }, Rows(checklist).Select(r => Get(r, "Remark")));
    }

    [Theory, MemberData(nameof(All))]
    public void ExportDownloadsAFileOfTheListedRecords(string name)
    {
        var checklist = Checklists[name];
        Seed(checklist);
        // The PDF exports read wwwroot/images/lanravex.png from the working directory: the README starts the app in its content root.
        Directory.SetCurrentDirectory(factory.Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath);
        var page = RenderList(checklist);

        // The menu item is labelled PDF for pdf sets and Excel otherwise.
        page.FindAll(".rz-menuitem").First(i => i.TextContent.Trim() == (checklist.Export == "pdf" ? "PDF" : "Excel")).Click();

        if (checklist.Export == "pdf")
        {
            // Single demands exactly one download call; argument 0 is the file name and argument 1
            // the PDF as base64.
            var call = JSInterop.Invocations["downloadFileFromBase64"].Single();
            var pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(Convert.FromBase64String((string)call.Arguments[1])), PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.Import);
            Assert.EndsWith(".pdf", (string)call.Arguments[0]);
            // Two short records are expected to fit on one page.
            Assert.Equal(1, pdf.PageCount);
        }
        else
        {
            // downloadFile receives the file name first and the workbook bytes third.
            var call = JSInterop.Invocations["downloadFile"].Single();
            using var workbook = new XLWorkbook(new MemoryStream((byte[])call.Arguments[2]));
            var cells = workbook.Worksheet(1).CellsUsed().Select(c => c.GetString()).ToList();
            Assert.EndsWith(".xlsx", (string)call.Arguments[0]);
            // Three used rows: one header plus the two seeded records.
            Assert.Equal(3, workbook.Worksheet(1).RowsUsed().Count());
            Assert.Contains("Remark", cells);
            Assert.Contains("alpha", cells);
            Assert.Contains("bravo", cells);
        }
    }

    [Fact]
    public async Task ExportControllerGivesCsvAndExcelOfEverySet()
    {
        // Two records go into each of the seven sets.
        foreach (var checklist in Checklists.Values) Seed(checklist);
        var client = factory.CreateClient();

        // Each set name is its entity set's name in lower case, one per Checklists entry.
        foreach (var set in new[] { "aircompressorchecklists", "dgdailychecklists", "firealarmsystemchecklists", "firehydrantpumpcriticallogs", "firehydrantsystemchecklists", "ln2tankdailychecklists", "upsdailychecklists" })
        {
            // the address as the service's Export…ToCSV/ToExcel write it
            var csv = (await client.GetStringAsync($"export/lanravex_checklist2/{set}/csv(fileName='{set}')")).Trim().Split('\n');
            var excel = await client.GetAsync($"export/lanravex_checklist2/{set}/excel(fileName='{set}')");
            using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());

            Assert.Equal(3, csv.Length);
            Assert.Contains("\"Remark\"", csv[0]);
            Assert.Contains(csv, line => line.Contains("\"alpha\""));
            // The file name comes from Content-Disposition and may be quoted, hence the Trim.
            Assert.Equal($"{set}.xlsx", excel.Content.Headers.ContentDisposition.FileName.Trim('"'));
            Assert.Equal(3, workbook.Worksheet(1).RowsUsed().Count());
        }
    }

    [Fact]
    public void AddDialogShowsCannotSaveWhenTheDatabaseRefusesTheRecord()
    {
        var checklist = Checklists["ln2"];
        Seed(checklist);
        var page = RenderList(checklist);

        Button(page, "Add").Click();
        // A 151-character Location is expected to be refused by the database on save.
        page.WaitForElement(".rz-dialog input[name=Location]").Change(new string('x', 151));
        // Submits without SubmitDialog because the dialog has to stay open to show the error.
        page.Find(".rz-dialog form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Cannot save Ln2TankDailyChecklist", page.Find(".rz-dialog .rz-alert").TextContent));
        // The refused record must not be stored, so only the two seeded ones remain.
        Assert.Equal(2, Rows(checklist).Count);
    }
}
