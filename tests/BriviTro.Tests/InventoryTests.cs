/*
 * Integration tests for the inventory item, usage and PR/PO pages and their exports. The class is
 * itself the bUnit context: the constructor registers the contexts of one fixture scope as
 * singletons, the services around them and an admin user. The Factory seeds two PR/PO lines once
 * for the whole class and nothing resets the tables between tests. Tests therefore use item codes
 * of their own, compare counts before and after, or filter by prefix. Reads made to check a page's
 * work go through Read, which opens a fresh scope, while Download and the CSV calls go through the
 * app's HTTP client.
 */
using System.Net;
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.LANRAVEX_PRPO;
using BriviTro.Services;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class InventoryTests : BunitContext, IClassFixture<InventoryTests.Factory>
{
    // Two PR/PO lines: one released with a goods receipt of 10 for item "GR-ITEM", one still without a PO.
    public class Factory : AppFactory
    {
        /// <summary>
        /// Runs once per class, so the two lines are shared by every test below.
        /// </summary>
        public Factory() : base("inventory")
        {
            using var scope = Services.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<AOL_PRPOService>();
            // Wait() blocks because a constructor cannot await; the received quantity of 10 is the
            // stock source for the usage test.
            service.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR100", Ponumber = "PO500", PoitemNo = 10, PrreleaseDate = new DateTime(2026, 1, 5), MaterialShortText = "GR-ITEM", Grquantity = 10, VendorName = "Acme Tools" }).Wait();
            // This line has no PO number, which makes it the one pending PO.
            service.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR101", MaterialShortText = "Gloves", VendorName = "Beta Supplies" }).Wait();
        }
    }

    private readonly Factory factory;
    /// <summary>
    /// Owns the contexts handed to the page services, and lives as long as the test.
    /// </summary>
    private readonly IServiceScope scope;

    public InventoryTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // The contexts come from the app, while the services built on them are made by the bUnit
        // container.
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_InventoryContext>());
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_PRPOContext>());
        Services.AddScoped<AOL_InventoryService>();
        Services.AddScoped<AOL_PRPOService>();
        Services.AddScoped<InventorySyncService>();
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<PRPOUploadService>());
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        JSInterop.Mode = JSRuntimeMode.Loose;
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
    }

    private AOL_InventoryService Inventory => Services.GetRequiredService<AOL_InventoryService>();
    private AOL_PRPOService Prpo => Services.GetRequiredService<AOL_PRPOService>();
    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    // Reads through a scope of its own, so that a page's handler still running on the shared context is not disturbed.
    private T Read<T>(Func<AOL_InventoryService, AOL_PRPOService, T> read)
    {
        using var fresh = factory.Services.CreateScope();
        return read(fresh.ServiceProvider.GetRequiredService<AOL_InventoryService>(), fresh.ServiceProvider.GetRequiredService<AOL_PRPOService>());
    }

    /// <summary>
    /// Single throws unless exactly one item has the code; stock may be null when nothing was
    /// received or set.
    /// </summary>
    private int? Stock(string code) => Read((inventory, _) => inventory.GetItemCodeMasters().Result.Single(i => i.ItemCode == code).StockQuantity);

    /// <summary>
    /// The filter goes into the address first because pages read it when they render.
    /// </summary>
    private IRenderedComponent<T> RenderWithFilter<T>(string filter) where T : IComponent
    {
        Navigation.NavigateTo(Navigation.GetUriWithQueryParameter("filter", filter));
        return Render<T>();
    }

    private async Task<XLWorkbook> Download(string url)
    {
        // The export address the page navigates to carries bUnit's host, so only its path and
        // query are sent to the test client.
        var response = await factory.CreateClient().GetAsync(new Uri(url).PathAndQuery);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return new XLWorkbook(await response.Content.ReadAsStreamAsync());
    }

    [Fact]
    public void DashboardCountsItemsByStock()
    {
        // Reads the four dashboard panel values in page order.
        int[] Counts() => Render<InventoryHome>().FindAll(".panel-value-text").Select(e => int.Parse(e.TextContent)).ToArray();
        var before = Counts();

        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "D-IN", MinStock = 2, StockQuantity = 5 }).Wait();
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "D-LOW", MinStock = 2, StockQuantity = 2 }).Wait();
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "D-OUT", MinStock = 2 }).Wait();

        // Deltas rather than totals, since other tests leave items behind: the first panel grows
        // by all three items, and each of the other three panels by exactly one.
        Assert.Equal(new[] { 3, 1, 1, 1 }, Counts().Zip(before, (after, was) => after - was));
    }

    [Fact]
    public void AddItemCodeMasterSavesWithTheNextCode()
    {
        string Add(string name)
        {
            var page = Render<AddItemCodeMaster>();
            // The item name is the only text area on the form.
            page.Find("textarea").Change(name);
            page.Find("form").Submit();
            // Waits because the save ends after Submit returns.
            page.WaitForAssertion(() => Assert.Single(Read((inventory, _) => inventory.GetItemCodeMasters().Result.Where(i => i.ItemName == name).ToList())));
            return Read((inventory, _) => inventory.GetItemCodeMasters().Result.Single(i => i.ItemName == name).ItemCode);
        }

        var first = Add("Bearing 6204");
        var second = Add("V-Belt A42");

        Assert.Matches(@"^ITM-\d{5}$", first);
        // Codes are consecutive, so ITM-00041 would be followed by ITM-00042.
        Assert.Equal($"ITM-{int.Parse(first[4..]) + 1:D5}", second);
        // A successful save leaves the page for the inventory dashboard.
        Assert.EndsWith("/inventory-home", Navigation.Uri);
    }

    [Fact]
    public void EditItemCodeMasterSavesAndRequiresTheCode()
    {
        var id = Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "E-1", ItemName = "Old name" }).Result.Id;

        var page = Render<EditItemCodeMaster>(p => p.Add(x => x.Id, id));
        page.Find("input[name='ItemName']").Change("New name");
        page.Find("form").Submit();
        Assert.Equal("New name", Inventory.GetItemCodeMasterById(id).Result.ItemName);

        page = Render<EditItemCodeMaster>(p => p.Add(x => x.Id, id));
        // Emptying the code makes the form invalid, so the name change below must not reach the
        // database.
        page.Find("input[name='ItemCode']").Change("");
        page.Find("input[name='ItemName']").Change("Not saved");
        page.Find("form").Submit();
        Assert.Contains("ItemCode is required", page.Markup);
        Assert.Equal(("E-1", "New name"), (Inventory.GetItemCodeMasterById(id).Result.ItemCode, Inventory.GetItemCodeMasterById(id).Result.ItemName));
    }

    [Fact]
    public void ItemCodeMastersFiltersByStockAndDeletes()
    {
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "F-IN", MinStock = 1, StockQuantity = 9 }).Wait();
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "F-LOW", MinStock = 5, StockQuantity = 3 }).Wait();
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "F-GONE", MinStock = 5 }).Wait();

        string[] Codes(string filter) => RenderWithFilter<ItemCodeMasters>(filter)
            .FindComponent<RadzenDataGrid<ItemCodeMaster>>().Instance.Data.Select(i => i.ItemCode).Where(c => c.StartsWith("F-")).ToArray();
        // F-IN holds 9 against a minimum of 1, F-LOW holds 3 against 5, and F-GONE has no stock
        // set.
        Assert.Equal(new[] { "F-IN" }, Codes("instock"));
        Assert.Equal(new[] { "F-LOW" }, Codes("lowstock"));
        Assert.Equal(new[] { "F-GONE" }, Codes("outofstock"));

        var dialog = Render<RadzenDialog>();
        var page = Render<ItemCodeMasters>();
        // The search narrows the grid to F-GONE, so the only delete button is its own.
        page.Find("input[aria-label='Search by all string columns']").Input("F-GONE");
        page.Find("button.rz-danger").Click();
        // The confirm dialog opens asynchronously, so the test waits for its button.
        dialog.WaitForElement("button.rz-primary").Click();
        page.WaitForAssertion(() => Assert.DoesNotContain(Read((inventory, _) => inventory.GetItemCodeMasters().Result.ToList()), i => i.ItemCode == "F-GONE"));
    }

    [Fact]
    public async Task ItemCodeMastersExportGoesToExcelAndCsv()
    {
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "X-1", ItemName = "Exported" }).Wait();
        var page = Render<ItemCodeMasters>();
        page.Find("input[aria-label='Search by all string columns']").Input("Exported");

        // The export navigates to the server endpoint, and the search is carried in its query.
        page.Find(".rz-splitbutton button").Click();

        Assert.Contains("/export/AOL_Inventory/itemcodemasters/excel(fileName='ItemCodeMasters')?", Navigation.Uri);
        using var workbook = await Download(Navigation.Uri);
        // Column 1 holds the header and just X-1, so the search reached the export.
        Assert.Equal(new[] { "ItemCode", "X-1" }, workbook.Worksheet(1).Column(1).CellsUsed().Select(c => c.GetString()));
        var csv = await factory.CreateClient().GetStringAsync("/export/AOL_Inventory/itemcodemasters/csv(fileName='Items')?$filter=" + Uri.EscapeDataString("i => i.ItemCode == \"X-1\""));
        // A header line plus the one filtered row.
        Assert.Equal(2, csv.Trim().Split('\n').Length);
        Assert.Contains("\"Exported\"", csv);
    }

    // Stock = goods received on PR/PO lines with the item's code less the usage; each change recalculates it.
    [Fact]
    public void UsageAddEditDeleteRecalculatesTheStock()
    {
        Inventory.CreateItemCodeMaster(new ItemCodeMaster { ItemCode = "GR-ITEM", CostPrice = 25 }).Wait();

        var add = Render<AddInventoryUsage>();
        // The item code is chosen through the drop-down's bound value.
        add.InvokeAsync(() => add.FindComponent<RadzenDropDown<string>>().Instance.ValueChanged.InvokeAsync("GR-ITEM"));
        add.Find(".rz-numeric input").Change("3");
        add.Find("form").Submit();
        // 10 received less 3 used leaves 7.
        add.WaitForAssertion(() => Assert.Equal(7, Stock("GR-ITEM")));
        var usage = Read((inventory, _) => inventory.GetInventoryUsages().Result.Single(u => u.ItemCode == "GR-ITEM"));

        var edit = Render<EditInventoryUsage>(p => p.Add(x => x.UsageId, usage.UsageId));
        edit.Find("input[name='QuantityUsed']").Change("4");
        edit.Find("input[name='UnitCost']").Change("25");
        edit.Find("form").Submit();
        edit.WaitForAssertion(() => Assert.Equal(6, Stock("GR-ITEM")));
        // 4 used at 25 each gives a total cost of 100.
        Assert.Equal(100, Read((inventory, _) => inventory.GetInventoryUsageByUsageId(usage.UsageId).Result.TotalCost));
        var moved = Render<EditInventoryUsage>(p => p.Add(x => x.UsageId, usage.UsageId));
        moved.Find("input[name='ItemCode']").Change("OTHER-ITEM");
        moved.Find("form").Submit();
        // With the usage moved to another code, GR-ITEM is back to its full 10.
        moved.WaitForAssertion(() => Assert.Equal(10, Stock("GR-ITEM")));
        var back = Render<EditInventoryUsage>(p => p.Add(x => x.UsageId, usage.UsageId));
        back.Find("input[name='ItemCode']").Change("GR-ITEM");
        back.Find("form").Submit();
        // Moving it back takes the 4 off again: 10 less 4 leaves 6.
        back.WaitForAssertion(() => Assert.Equal(6, Stock("GR-ITEM")));

        var dialog = Render<RadzenDialog>();
        var page = Render<InventoryUsages>();
        page.Find("input[aria-label='Search by all string columns']").Input("GR-ITEM");
        page.Find("button.rz-danger").Click();
        dialog.WaitForElement("button.rz-primary").Click();
        // Deleting the usage returns GR-ITEM to 10.
        page.WaitForAssertion(() => Assert.Equal(10, Stock("GR-ITEM")));
        Assert.Null(Read((inventory, _) => inventory.GetInventoryUsageByUsageId(usage.UsageId).Result));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("button.rz-danger"))); // the grid's reload has ended
    }

    [Fact]
    public void AddUsageWithoutItemCodeSavesNothing()
    {
        // Counted first because usages from other tests remain.
        var count = Inventory.GetInventoryUsages().Result.Count();
        var add = Render<AddInventoryUsage>();

        add.Find(".rz-numeric input").Change("2");
        add.Find("form").Submit();

        // The quantity is set but the item code is not, so validation stops the save.
        Assert.Contains("ItemCode is required", add.Markup);
        Assert.Equal(count, Inventory.GetInventoryUsages().Result.Count());
    }

    [Fact]
    public void UsagesExportGivesAnExcelFile()
    {
        // 2 used at 5 each.
        Inventory.CreateInventoryUsage(new InventoryUsage { ItemCode = "U-1", UsageDate = new DateTime(2026, 3, 1), QuantityUsed = 2, UnitCost = 5 }).Wait();
        var page = Render<InventoryUsages>();
        page.Find("input[aria-label='Search by all string columns']").Input("U-1");

        page.Find(".rz-splitbutton button").Click();

        // Unlike the item list, this export builds the workbook in the page and hands its bytes to
        // downloadFile.
        var call = JSInterop.Invocations["downloadFile"].Single();
        Assert.Equal("InventoryUsages.xlsx", call.Arguments[0]);
        using var workbook = new XLWorkbook(new MemoryStream((byte[])call.Arguments[2]));
        Assert.Equal("U-1", workbook.Worksheet(1).Cell(2, 2).GetString());
        // Column 8 holds the total cost, 2 times 5.
        Assert.Equal(10, workbook.Worksheet(1).Cell(2, 8).GetValue<decimal>());
    }

    [Fact]
    public void PrpoTrackingsFilterLines()
    {
        string[] Lines(string filter) => RenderWithFilter<PrpoTrackings>(filter).FindComponent<RadzenDataGrid<PrpoTracking>>().Instance.Data.Select(l => l.Prnumber).ToArray();

        // PR100 has a release date and PR101 does not.
        Assert.Equal(new[] { "PR100" }, Lines("prapproved"));
        // Only PR100 has a PO number.
        Assert.Equal(new[] { "PR100" }, Lines("poreleased"));
        // PR101 is the only line without a PO.
        Assert.Equal(new[] { "PR101" }, Lines("popending"));
    }

    [Fact]
    public void PrpoTrackingEditFromTheListViewAndDelete()
    {
        var line = Prpo.CreatePrpoTracking(new PrpoTracking { Prnumber = "PR200", Ponumber = "PO900", VendorName = "Old vendor" }).Result;

        var dialog = Render<RadzenDialog>();
        var page = Render<PrpoTrackings>();
        page.Find("input[aria-label='Search by all string columns']").Input("PR200");
        // Double-clicking the first cell of the searched row opens the edit dialog.
        page.Find("tr.rz-data-row td").DoubleClick();
        dialog.WaitForElement("input[name='VendorName']").Change("New vendor");
        dialog.Find("form").Submit();
        Assert.Equal("New vendor", Prpo.GetPrpoTrackingById(line.Id).Result.VendorName);

        var view = Render<PRPOView>(p => p.Add(x => x.Id, line.Id));
        Assert.Contains("PO PO900", view.Markup);
        Assert.Contains("New vendor", view.Markup);
        view.Find("button").Click();
        // The view's button prints through window.print.
        JSInterop.VerifyInvoke("window.print");

        // The primary button of the row opens the view page of the line.
        page.Find("tr.rz-data-row button.rz-primary").Click();
        Assert.EndsWith($"/p-rpo-view/{line.Id}", Navigation.Uri);
        page.Find("button.rz-danger").Click();
        dialog.WaitForElement("button.rz-primary").Click();
        // Read uses a fresh scope, so the check sees the row as stored after the delete ends.
        page.WaitForAssertion(() => Assert.Null(Read((_, prpo) => prpo.GetPrpoTrackingById(line.Id).Result)));
    }

    [Fact]
    public async Task PrpoTrackingsExportGoesToExcelAndCsv()
    {
        // Started with the pending filter so the export carries it in its query.
        var page = RenderWithFilter<PrpoTrackings>("popending");

        page.Find(".rz-splitbutton button").Click();

        Assert.Contains("/export/AOL_PRPO/prpotrackings/excel(fileName='PrpoTrackings')?", Navigation.Uri);
        using var workbook = await Download(Navigation.Uri);
        // Column 5 holds the PR number; Skip(1) drops the header, leaving only the pending line.
        Assert.Equal(new[] { "PR101" }, workbook.Worksheet(1).Column(5).CellsUsed().Skip(1).Select(c => c.GetString()));
        var searched = RenderWithFilter<PrpoTrackings>("all");
        // The search text matches the released line's vendor, so only PR100 is exported.
        searched.Find("input[aria-label='Search by all string columns']").Input("Acme");
        searched.Find(".rz-splitbutton button").Click();
        using var found = await Download(Navigation.Uri);
        Assert.Equal(new[] { "PR100" }, found.Worksheet(1).Column(5).CellsUsed().Skip(1).Select(c => c.GetString()));
        // The CSV filter picks the line without a PO and keeps two columns.
        var csv = await factory.CreateClient().GetStringAsync("/export/AOL_PRPO/prpotrackings/csv(fileName='Lines')?$filter=" + Uri.EscapeDataString("i => i.Ponumber == null") + "&$select=Prnumber,VendorName");
        Assert.Equal(new[] { "\"Prnumber\",\"VendorName\"", "\"PR101\",\"Beta Supplies\"" }, csv.Trim().Split('\n').Select(l => l.Trim()));
    }

    // The upload reads the sheet, then stops at the SQL Server call: here the connection string is PostgreSQL's.
    [Fact]
    public void UploadReadsTheSheetThenStopsAtTheSqlServerCall()
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add("SAP");
        // Header names in row 1, then a full row, a row without a PO Date and a row with only a PO
        // item number.
        sheet.Cell(1, 1).Value = "PO Number"; sheet.Cell(1, 2).Value = "PO Item No"; sheet.Cell(1, 3).Value = "GR Quantity"; sheet.Cell(1, 4).Value = "PO Date";
        sheet.Cell(2, 1).Value = "PO700"; sheet.Cell(2, 2).Value = 10; sheet.Cell(2, 3).Value = 4; sheet.Cell(2, 4).Value = new DateTime(2026, 2, 1);
        sheet.Cell(3, 1).Value = "PO701"; sheet.Cell(3, 2).Value = 20; sheet.Cell(3, 3).Value = 1;
        sheet.Cell(4, 2).Value = 30;
        var stream = new MemoryStream();
        workbook.SaveAs(stream);
        var page = Render<UploadPRPO>();

        // The saved workbook is uploaded as though chosen in the file input.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(stream.ToArray(), "prpo.xlsx"));
        page.Find("button.rz-primary").Click();

        // The failure is reported through a notification, and the last one is read.
        var message = Services.GetRequiredService<NotificationService>().Messages.Last();
        Assert.Equal(("Error", "Keyword not supported: 'host'."), (message.Summary, message.Detail));
        // The chosen file name is still shown after the failure.
        Assert.Contains("prpo.xlsx", page.Markup);
    }

    protected override void Dispose(bool disposing)
    {
        // The shared scope is disposed together with the bUnit context, so each test releases the
        // contexts it took.
        scope.Dispose();
        base.Dispose(disposing);
    }
}
