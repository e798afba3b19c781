/*
 * Tests the daily logbook pages (feeder, room monitoring, static switch, gas detector,
 * refrigerator/freezer/incubator, diesel tank and utility checklists) by rendering them with bUnit
 * against data that the class fixture seeds once and every test then shares. Each test gets its
 * own DI scope from the fixture. The checklist contexts from that scope are registered as fixed
 * instances, so the pages, the services and the test's own queries all use the same contexts.
 * Shared helpers drive each page the same way: fill the bound model and submit, search and filter
 * a list, delete through the confirm dialog, and capture PDF or Excel downloads from the recorded
 * JS interop calls. Because records persist across tests, each test saves rows under its own
 * letter (C, D, E, F) so searches and Single lookups match only its own data.
 */
using System.Reflection;
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.LANRAVEX_Checklist;
using BriviTro.Models.LANRAVEX_Checklist3;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

/// <summary>
/// xUnit builds a new instance of this class for every test but one Factory for the whole class, so
/// the seeded rows and anything a test saves are visible to later tests, whatever order they run
/// in.
/// </summary>
public class LogbookTests : BunitContext, IClassFixture<LogbookTests.Factory>
{
    // Two records a log: one Pending ("A"), one Approved ("B").
    public class Factory : AppFactory
    {
        /// <summary>
        /// Seeds through a scope of the app's own services, so the rows reach the same store that
        /// the tests' scopes and the HTTP export endpoints read later.
        /// </summary>
        public Factory() : base("logbooks")
        {
            using var scope = Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<LANRAVEX_ChecklistContext>();
            // One shared timestamp keeps every seeded row on today's date, whatever default period
            // the list pages show.
            var now = DateTime.Now;
            db.AddRange(
                new FeederDailyChecklist { PanelName = "Panel A", TimeSlot = "08:00", ChecklistDate = now, Remark = "Pending" },
                new FeederDailyChecklist { PanelName = "Panel B", TimeSlot = "09:00", ChecklistDate = now, Remark = "Approved" },
                new RoomMonitoringLog { ChecklistId = "1", RoomName = "Room A", ReadingType = "DMPK-1 (AUR/EQ/PR-006)", TimeSlot = "1 Hr", LogDate = now, Remarks = "Pending" },
                new RoomMonitoringLog { ChecklistId = "1", RoomName = "Room B", ReadingType = "DMPK-1 (AUR/EQ/PR-006)", TimeSlot = "1 Hr", LogDate = now, Remarks = "Approved" },
                new StaticSwitchChecklist { ChecklistId = "1", EquipmentName = "Switch A", TimeSlot = "1 Hr", ChecklistDate = now, Remark = "Pending" },
                new StaticSwitchChecklist { ChecklistId = "1", EquipmentName = "Switch B", TimeSlot = "1 Hr", ChecklistDate = now, Remark = "Approved" },
                new DailyChecklistDetector { ChecklistId = "1", IdNumber = "DET-A", DetectorType = "O2", O2Reading = 25m, ChecklistDate = now, Status = "Pending" },
                new DailyChecklistDetector { ChecklistId = "1", IdNumber = "DET-B", DetectorType = "H2", O2Reading = 3m, ChecklistDate = now, Status = "Approved" },
                new DailyChecklistRefrigeratorFreezerIncubator { ChecklistId = "1", EquipmentName = "Refrigerator", EquipmentId = "EQ-A", FrequencyInterval = "1 Hr", TimeSlot = "1 Hr", ChecklistDate = now, Remark = "Pending" },
                new DailyChecklistRefrigeratorFreezerIncubator { ChecklistId = "1", EquipmentName = "CO2 Incubator", EquipmentId = "EQ-B", TempReading = 37m, Co2Reading = 5m, FrequencyInterval = "1 Hr", TimeSlot = "1 Hr", ChecklistDate = now, Remark = "Approved" },
                new DieselTankMonitoring { ChecklistId = "1", TankId = "TANK-A", TimeSlot = "1 Hr", LogDate = now, TankLevelWithinLimit = "No", LeaksIdentified = "No", AbnormalityIdentified = "500 KVA", Remark = "Pending" },
                new DieselTankMonitoring { ChecklistId = "1", TankId = "TANK-B", TimeSlot = "1 Hr", LogDate = now, TankLevelWithinLimit = "Yes", LeaksIdentified = "No", AbnormalityIdentified = "750 KVA", Remark = "Approved" });
            // Each context is saved on its own, because a SaveChanges call writes only the
            // entities added to that context.
            db.SaveChanges();
            var utility = scope.ServiceProvider.GetRequiredService<LANRAVEX_Checklist3Context>();
            utility.AddRange(
                new UtilityDailyChecklist { SectionName = "PUMP ROOM", EquipmentName = "Pump A", Status = "Pending", EntryDateTime = now, CreatedDate = now },
                new UtilityDailyChecklist { SectionName = "PUMP ROOM", EquipmentName = "Pump B", Status = "Approved", EntryDateTime = now, CreatedDate = now });
            utility.SaveChanges();
            var equipment = scope.ServiceProvider.GetRequiredService<AOL_EQUIPMENT_MASTERContext>();
            // The two Freezer numbers are inserted out of order, FRZ-02 before FRZ-01, so the
            // refrigerator test can check that the page sorts the IDs it offers. REF-01 must not
            // appear under Freezer.
            equipment.AddRange(
                new EquipmentMaster { EquipmentName = "Freezer", EquipmentNumber = "FRZ-02" },
                new EquipmentMaster { EquipmentName = "Freezer", EquipmentNumber = "FRZ-01" },
                new EquipmentMaster { EquipmentName = "Refrigerator", EquipmentNumber = "REF-01" });
            equipment.SaveChanges();
        }
    }

    private readonly Factory factory;
    /// <summary>
    /// Owns the contexts registered below. It lives exactly as long as one test instance and is
    /// disposed in Dispose.
    /// </summary>
    private readonly IServiceScope scope;

    public LogbookTests(Factory factory)
    {
        this.factory = factory;
        // A fresh scope per test gives each test new DbContext instances, so one test's tracked
        // entities never leak into the next.
        scope = factory.Services.CreateScope();
        // Registering the instance makes bUnit hand every page and service this exact context, the
        // same one the Db and UtilityDb properties return for assertions.
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<LANRAVEX_ChecklistContext>());
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<LANRAVEX_Checklist3Context>());
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_EQUIPMENT_MASTERContext>());
        // The data services are resolved inside the test container, so they pick up the context
        // instances registered above.
        Services.AddScoped<LANRAVEX_ChecklistService>();
        Services.AddScoped<LANRAVEX_Checklist3Service>();
        Services.AddScoped<LANRAVEX_EQUIPMENT_MASTERService>();
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        // In loose mode JS calls nobody has set up return default values instead of throwing, and
        // they are still recorded in JSInterop.Invocations, which the export tests read back.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Renders every page as an authenticated user who holds the TRAC_Admin role.
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
    }

    /// <summary>
    /// Resolves the same context instance the pages use. Queries that check saved values therefore
    /// use AsNoTracking, because a tracked query would return the page's in-memory entity rather
    /// than what reached the store.
    /// </summary>
    private LANRAVEX_ChecklistContext Db => Services.GetRequiredService<LANRAVEX_ChecklistContext>();
    private LANRAVEX_Checklist3Context UtilityDb => Services.GetRequiredService<LANRAVEX_Checklist3Context>();

    /// <summary>
    /// Finds the page's bound model by reflection: the single non-public instance field whose type
    /// is exactly T. Single throws if the page has no such field or more than one.
    /// </summary>
    private static T Model<T>(IRenderedComponent<IComponent> page) =>
        (T)page.Instance.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(T)).GetValue(page.Instance);

    // Renders a form page, lets the test fill its record (as the inputs would), then presses Save.
    private IRenderedComponent<IComponent> Submit<TPage, T>(Action<T> fill, Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
    {
        // The cast gives every helper one non-generic page type. With no parameters an empty
        // builder is passed, so add pages render without an Id.
        var page = (IRenderedComponent<IComponent>)Render(parameters ?? (_ => { }));
        // Writing the model directly stands in for typing into each input. The extra Render is
        // needed so the form and its validators see the new values before the submit.
        fill(Model<T>(page));
        page.Render();
        page.Find("form").Submit();
        return page;
    }

    /// <summary>
    /// Returns each Radzen grid data row's whole text, so a term matches when it appears in any
    /// cell of the row.
    /// </summary>
    private static string[] Rows(IRenderedComponent<IComponent> page) => page.FindAll("tr.rz-data-row").Select(r => r.TextContent).ToArray();

    /// <summary>
    /// Checks that both seeded rows list, that the search box narrows the list to the approved row
    /// alone, and that the Pending button, when there is one, shows the pending row and hides the
    /// approved one. Pass hasPending false for lists that must have no Pending button.
    /// </summary>
    private void ListSearchAndPending<TPage>(string pending, string approved, bool hasPending = true) where TPage : IComponent
    {
        var page = (IRenderedComponent<IComponent>)Render<TPage>();
        Assert.Contains(Rows(page), r => r.Contains(pending));
        Assert.Contains(Rows(page), r => r.Contains(approved));

        // Assert.Single holds only because no other test saves a record containing the approved
        // term, for example "Panel B".
        page.Find("input[placeholder='Search ...']").Input(approved);
        Assert.Single(Rows(page));
        Assert.Contains(approved, Rows(page)[0]);

        // SingleOrDefault also fails the test if more than one button mentions Pending.
        var button = page.FindAll("button").SingleOrDefault(b => b.TextContent.Contains("Pending"));
        Assert.Equal(hasPending, button != null);
        if (!hasPending) return;
        // The search box still holds the approved term here. Seeing the pending row afterwards
        // shows the Pending filter is not combined with that search text.
        button.Click();
        Assert.Contains(Rows(page), r => r.Contains(pending));
        Assert.DoesNotContain(Rows(page), r => r.Contains(approved));
    }

    /// <summary>
    /// Filters the list down to the record the test just saved, deletes it through the grid's
    /// danger button and confirms the dialog.
    /// </summary>
    private void DeleteFromList<TPage>(string term) where TPage : IComponent
    {
        // RadzenDialog must be rendered first so the confirm dialog has a host to open in. It is
        // rendered on its own, which is why the confirm button is looked up in dialog and not in
        // page.
        var dialog = Render<RadzenDialog>();
        var page = (IRenderedComponent<IComponent>)Render<TPage>();
        page.Find("input[placeholder='Search ...']").Input(term);
        page.Find("tr.rz-data-row button.rz-danger").Click();
        // The dialog opens asynchronously, so the test waits for its primary button before
        // clicking it.
        dialog.WaitForElement("button.rz-primary").Click();
        // The grid reloads after the delete completes, so the empty state is polled rather than
        // checked once.
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
    }

    // Exports the rows the list shows to PDF and returns the file the browser is handed.
    private string ExportPdf<TPage>() where TPage : IComponent
    {
        // Relative paths resolve against the process's current directory, so it is pointed at the
        // web app's content root before the export runs. The logo and font checks below depend on
        // those files being found.
        Directory.SetCurrentDirectory(factory.Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath);
        var page = Render<TPage>();
        page.FindAll("li").Single(li => li.TextContent.Trim() == "PDF").Click();
        // Arguments[0] is the file name the page offers and Arguments[1] the PDF as base64. Single
        // also proves the export downloads exactly once.
        var call = JSInterop.Invocations["downloadFileFromBase64"].Single();
        // Latin-1 maps each byte to exactly one character, so the binary PDF survives intact as a
        // string for the substring checks.
        var pdf = System.Text.Encoding.Latin1.GetString(Convert.FromBase64String((string)call.Arguments[1]));
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("/Subtype /Image", pdf); // the logo
        Assert.Contains("+Liberation#20Sans", pdf); // Arial, as PdfFontResolver maps it
        return (string)call.Arguments[0];
    }

    /// <summary>
    /// Inserts a record straight through the context the pages share and returns it with its
    /// generated Id filled in.
    /// </summary>
    private T Saved<T>(T item) where T : class
    {
        // UtilityDailyChecklist lives in the Checklist3 context. Every other record type goes to
        // the main checklist context.
        var context = item is UtilityDailyChecklist ? (DbContext)UtilityDb : Db;
        context.Add(item);
        context.SaveChanges();
        // Detaching stops the context tracking this instance, so the edit page loads and updates
        // its own copy of the row and no two tracked instances share a key.
        context.Entry(item).State = EntityState.Detached;
        return item;
    }

    // ---- Feeder (energy meter) readings

    [Fact]
    public void AddFeederComputesTotalUnitsAndSavesPending()
    {
        var page = (IRenderedComponent<IComponent>)Render<AddFeederDailyChecklist>();
        // PanelName is set on the model, while the two readings below go through their inputs.
        // Firing Change is what makes the page compute TotalUnits.
        Model<FeederDailyChecklist>(page).PanelName = "Panel C";
        page.Render();
        page.Find("input[name='OpeningReading']").Change("100");
        page.Find("input[name='ClosingReading']").Change("150.5");
        page.Find("form").Submit();

        var saved = Db.FeederDailyChecklists.AsNoTracking().Single(x => x.PanelName == "Panel C");
        // The page works out TotalUnits as closing minus opening: 150.5 - 100 = 50.5. New records
        // start as Pending.
        Assert.Equal((50.5m, "Pending"), (saved.TotalUnits, saved.Remark));
    }

    [Fact]
    public void FeederListSearchesAndFiltersPending() => ListSearchAndPending<FeederDailyChecklists>("Panel A", "Panel B");

    [Fact]
    public void EditFeederApproves()
    {
        var item = Saved(new FeederDailyChecklist { PanelName = "Panel E", TimeSlot = "1", Remark = "Pending" });

        // Edit pages take the record's Id as a component parameter. Only the remark changes.
        Submit<EditFeederDailyChecklist, FeederDailyChecklist>(x => x.Remark = "Approved", p => p.Add(x => x.Id, item.Id));

        var saved = Db.FeederDailyChecklists.AsNoTracking().Single(x => x.Id == item.Id);
        // Approving also stamps ReviewedDateTime, checked here only to the day.
        Assert.Equal(("Approved", DateTime.Today), (saved.Remark, saved.ReviewedDateTime.Value.Date));
    }

    [Fact]
    public void ApprovingFromTheFeederListShowsInItsRowAtOnce()
    {
        Saved(new FeederDailyChecklist { PanelName = "Panel F", TimeSlot = "1", Remark = "Pending" });
        // The list opens its edit form inside a dialog, so a dialog host is rendered alongside the
        // list.
        var dialog = Render<RadzenDialog>();
        var page = (IRenderedComponent<IComponent>)Render<FeederDailyChecklists>();
        page.Find("input[placeholder='Search ...']").Input("Panel F");

        // Double-clicking a cell of the filtered row opens that record's edit form in the dialog.
        page.Find("tr.rz-data-row td").DoubleClick();
        dialog.WaitForElement("form");
        // Picks "Approved" from the dropdown items inside the dialog's form.
        dialog.FindAll("li").First(li => li.TextContent.Trim() == "Approved").Click();
        dialog.Find("form").Submit();

        // The row must show the new status without a fresh render of the list. Single also proves
        // the search still holds to "Panel F" alone.
        page.WaitForAssertion(() => Assert.Contains("Approved", Rows(page).Single()));
    }

    [Fact]
    public void FeederDeletesFromList()
    {
        Saved(new FeederDailyChecklist { PanelName = "Panel D", TimeSlot = "1" });
        DeleteFromList<FeederDailyChecklists>("Panel D");
        Assert.False(Db.FeederDailyChecklists.Any(x => x.PanelName == "Panel D"));
    }

    [Fact]
    public void FeederExportsPdf() => Assert.Equal("FeederDailyChecklistReport.pdf", ExportPdf<FeederDailyChecklists>());

    // ---- Room monitoring (DMPK rooms)

    [Fact]
    public void AddRoomMonitoringLogNamesTheDmpk02RoomAndSavesPending()
    {
        // DoneBy is only a unique marker for finding the saved row. RoomName is not set, so the
        // page must derive it.
        Submit<AddRoomMonitoringLog, RoomMonitoringLog>(x => { x.ReadingType = "DMPK-02 (HRMS LAB ROOM 2)"; x.DoneBy = "Room C"; x.RoomTemp = 22m; });

        var saved = Db.RoomMonitoringLogs.AsNoTracking().Single(x => x.DoneBy == "Room C");
        // The page takes RoomName from the leading code of the reading type: "DMPK-02 (HRMS LAB
        // ROOM 2)" becomes "DMPK-02".
        Assert.Equal(("DMPK-02", 22m, "Pending"), (saved.RoomName, saved.RoomTemp, saved.Remarks));
    }

    [Fact]
    public void RoomMonitoringListSearchesAndFiltersPending() => ListSearchAndPending<RoomMonitoringLogs>("Room A", "Room B");

    [Fact]
    public void EditRoomMonitoringLogApproves()
    {
        var item = Saved(new RoomMonitoringLog { ChecklistId = "1", RoomName = "Room E", TimeSlot = "1", Remarks = "Pending" });

        Submit<EditRoomMonitoringLog, RoomMonitoringLog>(x => x.Remarks = "Approved", p => p.Add(x => x.Id, item.Id));

        var saved = Db.RoomMonitoringLogs.AsNoTracking().Single(x => x.Id == item.Id);
        Assert.Equal(("Approved", DateTime.Today), (saved.Remarks, saved.ReviewedDate.Value.Date));
    }

    [Fact]
    public void RoomMonitoringDeletesFromList()
    {
        Saved(new RoomMonitoringLog { ChecklistId = "1", RoomName = "Room D", TimeSlot = "1" });
        DeleteFromList<RoomMonitoringLogs>("Room D");
        Assert.False(Db.RoomMonitoringLogs.Any(x => x.RoomName == "Room D"));
    }

    [Fact]
    public void RoomMonitoringExportsPdf() => Assert.Equal("RoomMonitoringReport.pdf", ExportPdf<RoomMonitoringLogs>());

    // ---- Static switch

    [Fact]
    public void AddStaticSwitchSavesPending()
    {
        Submit<AddStaticSwitchChecklist, StaticSwitchChecklist>(x => { x.EquipmentName = "Switch C"; x.Input1Status = "Green"; x.OutputSource = "Input 1"; });

        var saved = Db.StaticSwitchChecklists.AsNoTracking().Single(x => x.EquipmentName == "Switch C");
        Assert.Equal(("Green", "Input 1", "Pending"), (saved.Input1Status, saved.OutputSource, saved.Remark));
    }

    [Fact]
    public void StaticSwitchListSearchesAndFiltersPending() => ListSearchAndPending<StaticSwitchChecklists>("Switch A", "Switch B");

    [Fact]
    public void EditStaticSwitchApproves()
    {
        var item = Saved(new StaticSwitchChecklist { ChecklistId = "1", EquipmentName = "Switch E", TimeSlot = "1", Remark = "Pending" });

        // The reviewer's name is set by hand along with the remark. The asserts check that the
        // equipment name survives the edit unchanged.
        Submit<EditStaticSwitchChecklist, StaticSwitchChecklist>(x => { x.Remark = "Approved"; x.ReviewedName = "Asha Patel"; }, p => p.Add(x => x.Id, item.Id));

        var saved = Db.StaticSwitchChecklists.AsNoTracking().Single(x => x.Id == item.Id);
        Assert.Equal(("Approved", "Asha Patel", "Switch E", DateTime.Today), (saved.Remark, saved.ReviewedName, saved.EquipmentName, saved.ReviewedDateTime.Value.Date));
    }

    [Fact]
    public void StaticSwitchDeletesFromList()
    {
        Saved(new StaticSwitchChecklist { ChecklistId = "1", EquipmentName = "Switch D", TimeSlot = "1" });
        DeleteFromList<StaticSwitchChecklists>("Switch D");
        Assert.False(Db.StaticSwitchChecklists.Any(x => x.EquipmentName == "Switch D"));
    }

    [Fact]
    public void StaticSwitchExportsPdf() => Assert.Equal("StaticSwitchChecklistReport.pdf", ExportPdf<StaticSwitchChecklists>());

    // ---- Gas detectors

    [Fact]
    public void AddDetectorNeedsIdNumberAndSavesPending()
    {
        // The first submit leaves IdNumber empty, so validation must block the save and show its
        // message.
        var page = Submit<AddDailyChecklistDetector, DailyChecklistDetector>(x => x.DetectorType = "LEL");
        Assert.Contains("IdNumber is required", page.Markup);

        // The same page is reused: the ID is filled in, the model re-rendered and the form
        // submitted again, which now saves.
        Model<DailyChecklistDetector>(page).IdNumber = "DET-C";
        page.Render();
        page.Find("form").Submit();

        var saved = Db.DailyChecklistDetectors.AsNoTracking().Single(x => x.IdNumber == "DET-C");
        Assert.Equal(("LEL", "Pending"), (saved.DetectorType, saved.Status));
    }

    [Fact]
    public void DetectorListSearchesAndFiltersPending() => ListSearchAndPending<DailyChecklistDetectors>("DET-A", "DET-B");

    [Fact]
    public void EditDetectorApproves()
    {
        var item = Saved(new DailyChecklistDetector { ChecklistId = "1", IdNumber = "DET-E", Status = "Pending" });

        Submit<EditDailyChecklistDetector, DailyChecklistDetector>(x => x.Status = "Approved", p => p.Add(x => x.Id, item.Id));

        var saved = Db.DailyChecklistDetectors.AsNoTracking().Single(x => x.Id == item.Id);
        Assert.Equal(("Approved", DateTime.Today), (saved.Status, saved.ReviewedByTimestamp.Value.Date));
    }

    [Fact]
    public void DetectorDeletesFromList()
    {
        Saved(new DailyChecklistDetector { ChecklistId = "1", IdNumber = "DET-D" });
        DeleteFromList<DailyChecklistDetectors>("DET-D");
        Assert.False(Db.DailyChecklistDetectors.Any(x => x.IdNumber == "DET-D"));
    }

    [Fact]
    public void DetectorExportsPdf() => Assert.Equal("DailyChecklistDetectorsReport.pdf", ExportPdf<DailyChecklistDetectors>());

    // ---- Refrigerators, freezers, incubators

    [Fact]
    public void AddRefrigeratorOffersTheEquipmentIdsOfTheChosenNameAndSavesPending()
    {
        // The first submit has no equipment chosen, so it fails validation and the dropdowns are
        // left for the steps below.
        var page = Submit<AddDailyChecklistRefrigeratorFreezerIncubator, DailyChecklistRefrigeratorFreezerIncubator>(x => x.DoneByName = "Fridge C");
        Assert.Contains("EquipmentName is required", page.Markup);

        // Choosing a name loads its equipment numbers from the equipment master into the second
        // dropdown.
        page.FindAll("li.rz-dropdown-item").Single(li => li.TextContent.Trim() == "Freezer").Click();
        // Only items with a hyphen are equipment numbers, since no seeded name contains one.
        // FRZ-01 before FRZ-02 shows the numbers are sorted, and the absence of REF-01 shows they
        // are limited to the chosen name.
        page.WaitForAssertion(() => Assert.Equal(new[] { "FRZ-01", "FRZ-02" },
            page.FindAll("li.rz-dropdown-item").Select(li => li.TextContent.Trim()).Where(t => t.Contains('-'))));
        page.FindAll("li.rz-dropdown-item").Single(li => li.TextContent.Trim() == "FRZ-01").Click();
        page.Find("form").Submit();

        var saved = Db.DailyChecklistRefrigeratorFreezerIncubators.AsNoTracking().Single(x => x.DoneByName == "Fridge C");
        Assert.Equal(("Freezer", "FRZ-01", "Pending"), (saved.EquipmentName, saved.EquipmentId, saved.Remark));
    }

    [Fact]
    public void RefrigeratorListSearchesAndFiltersPending() => ListSearchAndPending<DailyChecklistRefrigeratorFreezerIncubators>("EQ-A", "EQ-B");

    [Fact]
    public void EditRefrigeratorApproves()
    {
        var item = Saved(new DailyChecklistRefrigeratorFreezerIncubator { ChecklistId = "1", EquipmentName = "Freezer", EquipmentId = "EQ-E", FrequencyInterval = "1", TimeSlot = "1", Remark = "Pending" });

        Submit<EditDailyChecklistRefrigeratorFreezerIncubator, DailyChecklistRefrigeratorFreezerIncubator>(x => { x.Remark = "Approved"; x.ReviewedByName = "Asha Patel"; }, p => p.Add(x => x.Id, item.Id));

        var saved = Db.DailyChecklistRefrigeratorFreezerIncubators.AsNoTracking().Single(x => x.Id == item.Id);
        Assert.Equal(("Approved", "Asha Patel", "EQ-E", DateTime.Today), (saved.Remark, saved.ReviewedByName, saved.EquipmentId, saved.ReviewedByTimestamp.Value.Date));
    }

    [Fact]
    public void RefrigeratorDeletesFromList()
    {
        Saved(new DailyChecklistRefrigeratorFreezerIncubator { ChecklistId = "1", EquipmentName = "Freezer", EquipmentId = "EQ-D", FrequencyInterval = "1", TimeSlot = "1" });
        DeleteFromList<DailyChecklistRefrigeratorFreezerIncubators>("EQ-D");
        Assert.False(Db.DailyChecklistRefrigeratorFreezerIncubators.Any(x => x.EquipmentId == "EQ-D"));
    }

    [Fact]
    public void RefrigeratorExportsPdf() => Assert.Equal("DailyChecklistReport.pdf", ExportPdf<DailyChecklistRefrigeratorFreezerIncubators>());

    // The H2 detector (3 % LEL) and the CO2 incubator (37 °C, 5 % CO2) of the seed are within their limits.
    [Fact]
    public void ReadingColoursFollowTheStoredTypes()
    {
        // Both lists render in one test context, each searched down to a single seeded Approved
        // row.
        var detectors = Render<DailyChecklistDetectors>();
        detectors.Find("input[placeholder='Search ...']").Input("DET-B");
        var incubators = Render<DailyChecklistRefrigeratorFreezerIncubators>();
        incubators.Find("input[placeholder='Search ...']").Input("EQ-B");

        // The detector row has exactly one styled reading; the incubator row has three, in column
        // order.
        Assert.Equal("color:green", detectors.Find("tr.rz-data-row span[style]").GetAttribute("style"));
        Assert.Equal(new[] { "color:black", "color:green", "color:green" }, incubators.FindAll("tr.rz-data-row span[style]").Select(e => e.GetAttribute("style")));
    }

    // ---- Diesel tank levels

    [Fact]
    public void AddDieselTankTakesCapacityFromTheTankAndSavesPending()
    {
        // The level and the other fields are filled before any tank is chosen, so this first
        // submit fails on the missing TankId.
        var page = Submit<AddDieselTankMonitoring, DieselTankMonitoring>(x => { x.TankLevel = 460m; x.LeaksIdentified = "No"; x.AbnormalityIdentified = "1010 KVA"; });
        Assert.Contains("TankId is required", page.Markup);

        // Picking the tank is what fills its capacity on the model.
        page.FindAll("li.rz-dropdown-item").Single(li => li.TextContent.Trim() == "AUR/ENG/DST/002").Click();
        page.Find("form").Submit();

        var saved = Db.DieselTankMonitorings.AsNoTracking().Single(x => x.AbnormalityIdentified == "1010 KVA");
        // With a level of 460 the page stores the chosen tank's capacity of 990 and marks the
        // level within limit as "Yes". AbnormalityIdentified serves only as the lookup marker.
        Assert.Equal(("AUR/ENG/DST/002", 990m, "Yes", "Pending"), (saved.TankId, saved.TankCapacity, saved.TankLevelWithinLimit, saved.Remark));
    }

    [Fact]
    public void DieselTankListSearchesAndFiltersPending() => ListSearchAndPending<DieselTankMonitorings>("TANK-A", "TANK-B");

    [Fact]
    public void EditDieselTankApproves()
    {
        var item = Saved(new DieselTankMonitoring { ChecklistId = "1", TankId = "TANK-E", TimeSlot = "1", TankLevelWithinLimit = "No", LeaksIdentified = "No", AbnormalityIdentified = "-", Remark = "Pending" });

        // Rejected is a third status besides Pending and Approved, and it is stamped with a review
        // time all the same.
        Submit<EditDieselTankMonitoring, DieselTankMonitoring>(x => { x.Remark = "Rejected"; x.ReviewedBy = "Asha Patel"; }, p => p.Add(x => x.Id, item.Id));

        var saved = Db.DieselTankMonitorings.AsNoTracking().Single(x => x.Id == item.Id);
        Assert.Equal(("Rejected", "Asha Patel", "TANK-E", DateTime.Today), (saved.Remark, saved.ReviewedBy, saved.TankId, saved.ReviewedDateTime.Value.Date));
    }

    [Fact]
    public void DieselTankDeletesFromList()
    {
        Saved(new DieselTankMonitoring { ChecklistId = "1", TankId = "TANK-D", TimeSlot = "1", TankLevelWithinLimit = "No", LeaksIdentified = "No", AbnormalityIdentified = "-" });
        DeleteFromList<DieselTankMonitorings>("TANK-D");
        Assert.False(Db.DieselTankMonitorings.Any(x => x.TankId == "TANK-D"));
    }

    [Fact]
    public void DieselTankExportsPdf() => Assert.Equal("DieselTankMonitoringReport.pdf", ExportPdf<DieselTankMonitorings>());

    // ---- Utility daily checklist

    [Fact]
    public void AddUtilityNeedsSectionAndEquipmentAndSavesPendingWithItsDates()
    {
        // Only Remarks is filled, so both required fields fail together and both messages must
        // show.
        var page = Submit<AddUtilityDailyChecklist, UtilityDailyChecklist>(x => x.Remarks = "Utility C");
        Assert.Contains("SectionName is required", page.Markup);
        Assert.Contains("EquipmentName is required", page.Markup);

        Model<UtilityDailyChecklist>(page).SectionName = "CHILLERS";
        Model<UtilityDailyChecklist>(page).EquipmentName = "Chiller No 1 (B-Block)";
        page.Render();
        page.Find("form").Submit();

        var saved = UtilityDb.UtilityDailyChecklists.AsNoTracking().Single(x => x.Remarks == "Utility C");
        // EntryDate, EntryDateTime and CreatedDate are all filled by the page on save, each with
        // today's date.
        Assert.Equal(("Pending", DateTime.Today, DateTime.Today, DateTime.Today), (saved.Status, saved.EntryDate.Date, saved.EntryDateTime.Date, saved.CreatedDate.Date));
    }

    /// <summary>
    /// The utility list has no Pending button, so only the search half of the helper runs.
    /// </summary>
    [Fact]
    public void UtilityListSearches() => ListSearchAndPending<UtilityDailyChecklists>("Pump A", "Pump B", hasPending: false);

    [Fact]
    public void EditUtilityApproves()
    {
        var item = Saved(new UtilityDailyChecklist { SectionName = "PUMP ROOM", EquipmentName = "Pump E", Status = "Pending" });

        Submit<EditUtilityDailyChecklist, UtilityDailyChecklist>(x => x.Status = "Approved", p => p.Add(x => x.Id, item.Id));

        var saved = UtilityDb.UtilityDailyChecklists.AsNoTracking().Single(x => x.Id == item.Id);
        // For utility records the edit page stamps ModifiedDate rather than a reviewed time.
        Assert.Equal(("Approved", DateTime.Today), (saved.Status, saved.ModifiedDate.Value.Date));
    }

    [Fact]
    public void UtilityDeletesFromList()
    {
        Saved(new UtilityDailyChecklist { SectionName = "PUMP ROOM", EquipmentName = "Pump D" });
        DeleteFromList<UtilityDailyChecklists>("Pump D");
        Assert.False(UtilityDb.UtilityDailyChecklists.Any(x => x.EquipmentName == "Pump D"));
    }

    [Fact]
    public void UtilityExportsExcel()
    {
        var page = Render<UtilityDailyChecklists>();
        page.Find("input[placeholder='Search ...']").Input("Pump B");
        page.FindAll("li").Single(li => li.TextContent.Trim() == "Excel").Click();

        // For downloadFile, Arguments[0] is the file name and Arguments[2] the workbook bytes.
        var call = JSInterop.Invocations["downloadFile"].Single();
        using var workbook = new XLWorkbook(new MemoryStream((byte[])call.Arguments[2]));
        Assert.Equal("UtilityDailyChecklists.xlsx", call.Arguments[0]);
        // Column 6 holds EquipmentName. The empty third row shows the export contains only the
        // rows the search left in the grid.
        Assert.Equal("EquipmentName", workbook.Worksheet(1).Cell(1, 6).GetString());
        Assert.Equal("Pump B", workbook.Worksheet(1).Cell(2, 6).GetString());
        Assert.True(workbook.Worksheet(1).Cell(3, 6).IsEmpty());
    }

    // ---- Export endpoints, dashboard, reports

    [Theory]
    [InlineData("LANRAVEX_Checklist/feederdailychecklists", "Panel B")]
    [InlineData("LANRAVEX_Checklist/roommonitoringlogs", "Room B")]
    [InlineData("LANRAVEX_Checklist/staticswitchchecklists", "Switch B")]
    [InlineData("LANRAVEX_Checklist/dailychecklistdetectors", "DET-B")]
    [InlineData("LANRAVEX_Checklist/dailychecklistrefrigeratorfreezerincubators", "EQ-B")]
    [InlineData("LANRAVEX_Checklist/dieseltankmonitorings", "TANK-B")]
    [InlineData("LANRAVEX_Checklist3/utilitydailychecklists", "Pump B")]
    public async Task ExportEndpointsGiveCsvAndExcel(string set, string approved)
    {
        // Calls the app's HTTP export endpoints directly, outside bUnit, against the fixture's
        // seeded data.
        var client = factory.CreateClient();
        // Keeps only Id 1 and 2. The two seeded rows of each table are saved first and so take the
        // lowest ids, while rows saved by other tests come later.
        var query = "?$filter=" + Uri.EscapeDataString("i => i.Id < 3");

        var csv = await client.GetStringAsync($"/export/{set}/csv(fileName='Log'){query}");
        using var workbook = new XLWorkbook(await client.GetStreamAsync($"/export/{set}/excel(fileName='Log'){query}"));

        // Trim drops the trailing newline, so a header plus the two seeded rows gives exactly 3
        // lines.
        Assert.Equal(3, csv.Trim().Split('\n').Length);
        // CSV values are written in quotes, so the approved seed value must appear quoted.
        Assert.Contains($"\"{approved}\"", csv);
        Assert.Contains(workbook.Worksheet(1).CellsUsed(), c => c.GetString() == approved);
    }

    [Fact]
    public void DashboardTilesOpenTheLogs()
    {
        // Clicks every button on the dashboard in turn and records the base-relative path bUnit's
        // navigation manager reports after each click.
        var page = Render<DailyLogBooks>();
        var navigation = Services.GetRequiredService<NavigationManager>();
        var reached = new List<string>();
        // The labels are copied up front. Buttons are then looked up again on each pass, because a
        // click can re-render the page and leave earlier element references stale.
        foreach (var tile in page.FindAll("button").Select(b => b.TextContent.Trim()).ToArray())
        {
            page.FindAll("button").First(b => b.TextContent.Trim() == tile).Click();
            reached.Add(navigation.ToBaseRelativePath(navigation.Uri));
        }

        // Assert.Subset checks the set of distinct reached paths against the five listed log
        // routes.
        Assert.Subset(reached.ToHashSet(), new HashSet<string> { "daily-checklist-refrigerator-freezer-incubators", "diesel-tank-monitorings", "utility-daily-checklists", "static-switch-checklists", "room-monitoring-logs" });
    }

    [Fact]
    public void LogbookReportsRenders()
    {
        var page = Render<LogbookReports>();

        // Only checks that the reports page renders its title and a Submit button.
        Assert.Contains("Vehicle Logbook", page.Markup);
        Assert.Contains(page.FindAll("button"), b => b.TextContent.EndsWith("Submit"));
    }

    protected override void Dispose(bool disposing)
    {
        // The DI container does not dispose instances handed to AddSingleton, so the scope that
        // created the contexts is disposed here before the bUnit context.
        scope.Dispose();
        base.Dispose(disposing);
    }
}
