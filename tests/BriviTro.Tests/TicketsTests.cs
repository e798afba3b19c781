/*
 * Drives the ticket and spares pages with bUnit against the services of one app host per test
 * class, and calls that host's export endpoints over HTTP. The factory points the host's SMTP port
 * at an in-process sink, so mails the pages send can be read back from its queue, which each test
 * empties first. Tests set up data through Seed and SeedSpares, which clear their tables and write
 * through the shared scope. Results are checked through Read, whose fresh scope sees what was
 * committed rather than what the shared scope still tracks. SignIn sets the user and role for each
 * test.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.LANRAVEX_Azure_User;
using BriviTro.Models.LANRAVEX_PRPO;
using BriviTro.Models.LANRAVEX_TICKET;
using BriviTro.Services;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class TicketsTests : BunitContext, IClassFixture<TicketsTests.Factory>
{
    // The program's own wiring, with its "Smtp:Port" pointed at an SMTP receiver inside the test.
    public class Factory : AppFactory
    {
        /// <summary>
        /// Created together with the factory, so its port is known before ConfigureWebHost runs.
        /// </summary>
        public readonly SmtpSink Smtp = new();

        public Factory() : base("tickets") { }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            base.ConfigureWebHost(builder);
            // This source is added after the base wiring, so its port takes precedence over any
            // value configured earlier.
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string> { ["Smtp:Port"] = Smtp.Port.ToString() }));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Smtp.Dispose();
        }
    }

    // Minimal SMTP receiver on a free local port: keeps each mail's recipient and its data.
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, and Port reads it back once the listener is
        /// running.
        /// </summary>
        private readonly TcpListener listener = new(IPAddress.Loopback, 0);
        public readonly ConcurrentQueue<(string To, string Data)> Mails = new();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public SmtpSink()
        {
            listener.Start();
            // Connections are served one after another on a background task, and the loop runs
            // until the listener is stopped.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    var reader = new StreamReader(client.GetStream());
                    var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    await writer.WriteLineAsync("220 sink");
                    string to = null, line;
                    // Each command line is answered 250, and DATA gets that answer only after its
                    // 354 and the message. QUIT leaves the loop and gets 221.
                    while ((line = await reader.ReadLineAsync()) != null && line != "QUIT")
                    {
                        // The address between the angle brackets is kept; with several RCPT lines
                        // on one connection, only the last is recorded.
                        if (line.StartsWith("RCPT")) to = line[(line.IndexOf('<') + 1)..line.IndexOf('>')];
                        if (line == "DATA")
                        {
                            await writer.WriteLineAsync("354 go on");
                            // The lines up to the lone dot are the whole message, headers
                            // included, joined with \n; tests search this text for Subject and
                            // Content-Type.
                            var data = new List<string>();
                            while ((line = await reader.ReadLineAsync()) != ".") data.Add(line);
                            Mails.Enqueue((to, string.Join("\n", data)));
                        }
                        await writer.WriteLineAsync("250 ok");
                    }
                    await writer.WriteLineAsync("221 bye");
                }
            });
        }

        /// <summary>
        /// Stopping the listener makes the pending accept fail, which ends the background loop.
        /// </summary>
        public void Dispose() => listener.Stop();
    }

    /// <summary>
    /// Image bytes uploaded as the ticket photo.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    private readonly Factory factory;
    private readonly IServiceScope scope;

    public TicketsTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // Each service is registered as the instance from the host scope, so pages and tests share
        // its contexts and the mail service built from the host's configuration.
        foreach (var type in new[] { typeof(AOL_TICKETService), typeof(AOL_InventoryService), typeof(InventorySyncService), typeof(AOL_Azure_UserService),
                                     typeof(Audit_TrailService), typeof(IEmailService), typeof(LANRAVEX_EQUIPMENT_MASTERService) })
            Services.AddSingleton(type, scope.ServiceProvider.GetRequiredService(type));
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The sink belongs to the shared fixture, so mails left by earlier tests are dropped here.
        factory.Smtp.Mails.Clear();
    }

    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    private void SignIn(string user, string role)
    {
        var auth = this.AddAuthorization();
        auth.SetAuthorized(user);
        auth.SetRoles(role);
    }

    // Reads through a scope of its own.
    private T Read<T>(Func<IServiceProvider, T> read)
    {
        using var fresh = factory.Services.CreateScope();
        return read(fresh.ServiceProvider);
    }

    /// <summary>
    /// Untracked and ordered by Id, so callers compare committed rows in save order.
    /// </summary>
    private List<Ticket> SavedTickets() => Read(s => s.GetRequiredService<AOL_TICKETContext>().Tickets.AsNoTracking().OrderBy(t => t.Id).ToList());

    private List<Ticket> Seed(params Ticket[] tickets)
    {
        // This is the shared scope's context, the same one the registered services and the
        // rendered pages save through.
        var context = scope.ServiceProvider.GetRequiredService<AOL_TICKETContext>();
        // All tickets are removed first, because the fixture's database outlives each test.
        context.Tickets.RemoveRange(context.Tickets);
        context.SaveChanges();
        foreach (var ticket in tickets)
        {
            // An unset number becomes TKT- plus the title, so Chiller gives TKT-Chiller. An unset
            // creation time becomes five hours ago.
            ticket.TicketNumber ??= $"TKT-{ticket.TicketTitle}";
            ticket.CreatedAt = ticket.CreatedAt == default ? DateTime.Now.AddHours(-5) : ticket.CreatedAt;
            context.Tickets.Add(ticket);
        }
        context.SaveChanges();
        // Clearing the tracker lets a page that loads the same ticket through this context get
        // fresh instances, not the seeded objects.
        context.ChangeTracker.Clear();
        // After SaveChanges the returned tickets carry the ids the database gave them.
        return tickets.ToList();
    }

    /// <summary>
    /// Fields derive from the title, so Chiller gives location Chiller room, equipment EQ-Chiller,
    /// make Chiller unit and description Chiller not working. Later searches and markup checks
    /// depend on these values.
    /// </summary>
    private static Ticket NewTicket(string title, string status, string by = "Tom Brennan") => new()
    {
        TicketTitle = title, TicketStatus = status, LoggedBy = by, ContactPerson = by, WorkLocation = title + " room", Priority = "High",
        DepartmentName = "Mechanical", WorkType = "Break Down", WorkDescription = title + " not working", EquipmentId = "EQ-" + title, EquipmentMake = title + " unit"
    };

    [Fact]
    public async Task UserHubCreatesTicketsThroughAddTicketAndListsThemInTheUsersGrid()
    {
        // A ticket logged by another user, which the creating user's grid must leave out.
        Seed(NewTicket("Other", "Open", by: "Marcus Lee"));
        SignIn("Tom Brennan", "TRAC_User");
        // The dialog host is rendered so that Create Ticket can open the form inside it.
        var dialog = Render<RadzenDialog>();
        var hub = Render<TicketUserHome>();

        foreach (var (what, where) in new[] { ("Chiller", "Plant room"), ("Fume hood", "Lab 2") })
        {
            hub.FindAll("button").Single(b => b.TextContent.Contains("Create Ticket")).Click();
            dialog.WaitForElement("input[name=ContactPerson]").Change("Tom Brennan");
            dialog.Find("input[name=ContactNumber]").Change("+44 7700 900106");
            dialog.Find("input[name=WorkLocation]").Change(where);
            dialog.Find("input[name=EquipmentMake]").Change(what);
            dialog.Find("textarea[name=WorkDescription]").Change(what + " not working");
            // Radzen drop-downs are set by raising ValueChanged as a pick would, and the three
            // values go to the form's drop-downs in order.
            var dropDowns = dialog.FindComponents<RadzenDropDown<string>>();
            await dialog.InvokeAsync(() => dropDowns[0].Instance.ValueChanged.InvokeAsync("HVAC"));
            await dialog.InvokeAsync(() => dropDowns[1].Instance.ValueChanged.InvokeAsync("Break Down"));
            await dialog.InvokeAsync(() => dropDowns[2].Instance.ValueChanged.InvokeAsync("Medium"));
            dialog.Find("form").Submit();
            // Each save ends on the creator's grid, with the user name escaped in the query
            // string.
            hub.WaitForAssertion(() => Assert.EndsWith("/tickets-user-grid?user=Tom%20Brennan", Navigation.Uri));
        }

        var created = SavedTickets().Where(t => t.LoggedBy == "Tom Brennan").ToList();
        // The page assigns sequential padded numbers and sets WorkPermitRequired to No; the form
        // set none of these.
        Assert.Equal(new[] { ("TKT-00001", "Open", "Chiller", "No"), ("TKT-00002", "Open", "Fume hood", "No") },
            created.Select(t => (t.TicketNumber, t.TicketStatus, t.EquipmentMake, t.WorkPermitRequired)));
        // The grid takes its user from the query string, so navigation comes before each render.
        Navigation.NavigateTo("/tickets-user-grid?user=Tom%20Brennan");
        var list = Render<TicketsUserGrid>();
        Assert.Contains("Chiller not working", list.Markup);
        Assert.Contains("Fume hood not working", list.Markup);
        Assert.DoesNotContain("Other not working", list.Markup);
        Navigation.NavigateTo("/tickets-user-grid?user=Marcus%20Lee");
        Assert.DoesNotContain("Other not working", Render<TicketsUserGrid>().Markup);
    }

    [Fact]
    public void AddTicketRefusesAnEmptyRequiredField()
    {
        // With no tickets given, Seed just empties the table, so the check below catches any row
        // the failed submit might write.
        Seed();
        SignIn("Tom Brennan", "TRAC_User");
        var page = Render<AddTicket>();
        page.Find("input[name=ContactPerson]").Change("Tom Brennan");
        page.Find("form").Submit();

        Assert.Contains("Work Description is required", page.Markup);
        Assert.Empty(SavedTickets());
    }

    // Stock of "SP-001": 10 received through PR/PO; the engineer's spare use takes it down.
    private void SeedSpares()
    {
        var inventory = scope.ServiceProvider.GetRequiredService<AOL_InventoryContext>();
        inventory.InventoryUsages.RemoveRange(inventory.InventoryUsages);
        inventory.ItemCodeMasters.RemoveRange(inventory.ItemCodeMasters);
        inventory.ItemCodeMasters.Add(new ItemCodeMaster { ItemCode = "SP-001", ItemName = "V-belt A42", Uom = "Nos", StockQuantity = 10, CostPrice = 250 });
        inventory.SaveChanges();
        var prpo = scope.ServiceProvider.GetRequiredService<AOL_PRPOContext>();
        // The PR/PO row is added only when none exists and the users only when missing, while the
        // inventory rows are replaced on every call.
        if (!prpo.PrpoTrackings.Any()) prpo.PrpoTrackings.Add(new PrpoTracking { MaterialShortText = "SP-001", Grquantity = 10 });
        prpo.SaveChanges();
        var users = scope.ServiceProvider.GetRequiredService<AOL_Azure_UserContext>();
        foreach (var name in new[] { "Tom Brennan", "Priya Raman" }.Where(n => !users.AzureAdUsers.Any(u => u.DisplayName == n)))
            users.AzureAdUsers.Add(new AzureAdUser { DisplayName = name, Email = name.ToLower().Replace(' ', '.') + "@brivitro.local", Department = "Engineering & Maintenance" });
        users.SaveChanges();
    }

    [Fact]
    public async Task EngineerAssignsWithSparesPhotoAndRemarksThenMailsAuditsAndStockFalls()
    {
        var ticket = Seed(NewTicket("Chiller", "Open"))[0];
        SeedSpares();
        SignIn("Priya Raman", "TRAC_Engineer");
        // The page reads the live location through JS, and the saved ticket keeps it in
        // AdditionalRemarks as latitude,longitude.
        JSInterop.Setup<EditTicket.LocationDto>("getLiveLocation").SetResult(new EditTicket.LocationDto { Latitude = 51.5, Longitude = -0.12 });

        var page = Render<EditTicket>(p => p.Add(x => x.Id, ticket.Id));
        var dropDowns = page.FindComponents<RadzenDropDown<string>>();
        // Drop-down 3 sets the status and drop-down 2 the spares-used answer, by their position in
        // the form.
        await page.InvokeAsync(() => dropDowns[3].Instance.ValueChanged.InvokeAsync("Assigned"));
        page.Find("input[placeholder='Completed by']").Change("Priya Raman");
        await page.InvokeAsync(() => dropDowns[2].Instance.ValueChanged.InvokeAsync("Yes"));
        page.FindAll("button").Single(b => b.TextContent.Contains("Add Spare Row")).Click();
        // The item is picked by raising both the bound value and Change, as a user's choice would.
        // The quantity of 2 then comes off the stock of 10, leaving 8.
        var item = page.FindComponent<RadzenAutoComplete>().Instance;
        await page.InvokeAsync(() => item.ValueChanged.InvokeAsync("V-belt A42"));
        await page.InvokeAsync(() => item.Change.InvokeAsync("V-belt A42"));
        await page.InvokeAsync(() => page.FindComponent<RadzenNumeric<decimal?>>().Instance.ValueChanged.InvokeAsync(2m));
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "photo.png", contentType: "image/png"));
        page.Find("textarea[placeholder='Work Completion Remarks']").Change("Belt replaced");
        page.Find("form").Submit();

        // The checks below start only once the page has moved on to the ticket home.
        page.WaitForAssertion(() => Assert.EndsWith("/ticket-home", Navigation.Uri), TimeSpan.FromSeconds(10));
        var saved = SavedTickets().Single();
        Assert.Equal(("Assigned", "Priya Raman", "photo.png", "51.5,-0.12", "Belt replaced"), (saved.TicketStatus, saved.AssignedTo, saved.AttachmentFileName, saved.AdditionalRemarks, saved.WorkCompletionRemarks));
        Assert.NotNull(saved.ClearanceDateTime);
        // One mail goes to the assignee and one to the creator, at addresses SeedSpares built from
        // their display names. Order makes the check independent of the sending order.
        Assert.Equal(new[] { "priya.raman@brivitro.local", "tom.brennan@brivitro.local" }, factory.Smtp.Mails.Select(m => m.To).Order());
        Assert.All(factory.Smtp.Mails, m => Assert.Contains("Subject: Ticket Assigned | TKT-Chiller", m.Data));
        Assert.All(factory.Smtp.Mails, m => Assert.Contains("Content-Type: text/html", m.Data));
        var usage = Read(s => s.GetRequiredService<AOL_InventoryContext>().InventoryUsages.AsNoTracking().Single());
        // The unit cost comes from the item's cost price, and the item name lands in CustomField1.
        Assert.Equal(("SP-001", 2m, 250m, "V-belt A42"), (usage.ItemCode, usage.QuantityUsed, usage.UnitCost, usage.CustomField1));
        Assert.Equal(8, Read(s => s.GetRequiredService<AOL_InventoryContext>().ItemCodeMasters.AsNoTracking().Single().StockQuantity));
        var audit = Read(s => s.GetRequiredService<Audit_TrailContext>().AuditTrails.AsNoTracking().Where(a => a.SystemName == "Ticket Module" && a.EntryId == ticket.Id.ToString()).ToList());
        // The status change is audited with its old and new value under the engineer's name.
        Assert.Contains(audit, a => (a.ActionType, a.FieldName, a.OldValue, a.NewValue, a.ChangedBy) == ("UPDATE", "TicketStatus", "Open", "Assigned", "Priya Raman"));
    }

    // Assigned with 2 of "SP-001" booked (stock 10 to 8): closing keeps that usage row and the stock.
    [Fact]
    public async Task ClosingNeedsTheWorkTimesThenMailsTheCreatorAndKeepsTheSpares()
    {
        var assigned = NewTicket("Chiller", "Assigned");
        assigned.SparesUsed = "Yes";
        var ticket = Seed(assigned)[0];
        SeedSpares();
        var inventory = scope.ServiceProvider.GetRequiredService<AOL_InventoryContext>();
        // This usage row stands for the spares booked at assignment, matching the stock already
        // lowered to 8.
        var booked = inventory.InventoryUsages.Add(new InventoryUsage { ItemCode = "SP-001", UsageType = "Used", UsageDate = DateTime.Now, QuantityUsed = 2, UnitCost = 250, Uom = "Nos", ReferenceDocNo = "TKT-Chiller", CustomField1 = "V-belt A42" }).Entity;
        inventory.ItemCodeMasters.Single().StockQuantity = 8;
        inventory.SaveChanges();
        SignIn("Priya Raman", "TRAC_Engineer");
        var page = Render<EditTicket>(p => p.Add(x => x.Id, ticket.Id));
        // Drop-down 3 is the status, as in the assign test.
        await page.InvokeAsync(() => page.FindComponents<RadzenDropDown<string>>()[3].Instance.ValueChanged.InvokeAsync("Closed"));
        page.Find("textarea[placeholder='Work Completion Remarks']").Change("Done");

        page.Find("form").Submit();
        // Without a start time the save is refused with a JS alert, and the stored status stays
        // Assigned.
        Assert.Equal("Work Start Time is required before closing the ticket.", JSInterop.Invocations["alert"].Single().Arguments[0]);
        Assert.Equal("Assigned", SavedTickets().Single().TicketStatus);

        var pickers = page.FindComponents<RadzenDatePicker<DateTime?>>();
        // Picker 0 is the work start and picker 1 the end, both in the past with the start first.
        await page.InvokeAsync(() => pickers[0].Instance.ValueChanged.InvokeAsync(DateTime.Now.AddHours(-4)));
        await page.InvokeAsync(() => pickers[1].Instance.ValueChanged.InvokeAsync(DateTime.Now.AddHours(-1)));
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Equal("Closed", SavedTickets().Single().TicketStatus), TimeSpan.FromSeconds(10));
        // On closing, the creator is the only one mailed.
        page.WaitForAssertion(() => Assert.Equal("tom.brennan@brivitro.local", Assert.Single(factory.Smtp.Mails).To));
        Assert.Contains("Subject: Ticket Closed | TKT-Chiller", factory.Smtp.Mails.Single().Data);
        page.WaitForAssertion(() => Assert.EndsWith("/ticket-home", Navigation.Uri), TimeSpan.FromSeconds(10));
        var audit = Read(s => s.GetRequiredService<Audit_TrailContext>().AuditTrails.AsNoTracking().Where(a => a.EntryId == ticket.Id.ToString() && a.SystemName == "Ticket Module").ToList());
        Assert.Contains(audit, a => (a.FieldName, a.NewValue, a.ChangedBy) == ("TicketStatus", "Closed", "Priya Raman"));
        Assert.DoesNotContain(audit, a => a.FieldName == "AssignedTo"); // the closer is not recorded as the assignee
        var usage = Read(s => s.GetRequiredService<AOL_InventoryContext>().InventoryUsages.AsNoTracking().Single());
        // The total is derived from the booking: 2 at 250 gives 500, which the ticket view then
        // shows.
        Assert.Equal(("SP-001", 2m, 250m, 500m, "V-belt A42", "TKT-Chiller"), (usage.ItemCode, usage.QuantityUsed, usage.UnitCost, usage.TotalCost, usage.CustomField1, usage.ReferenceDocNo));
        Assert.NotEqual(booked.UsageId, usage.UsageId); // saved again as a new row: SQL Server refuses an explicit identity value
        Assert.Equal(8, Read(s => s.GetRequiredService<AOL_InventoryContext>().ItemCodeMasters.AsNoTracking().Single().StockQuantity));
        Assert.Contains("₹ 500", Render<TicketView>(p => p.Add(x => x.Id, ticket.Id)).Markup);
    }

    // A booked spare set to 0 and saved: its usage row goes and the item's stock is counted again.
    [Fact]
    public async Task SavingABookedSpareAsNoneGivesItsStockBack()
    {
        var assigned = NewTicket("Chiller", "Assigned");
        (assigned.SparesUsed, assigned.AssignedTo) = ("Yes", "Priya Raman");
        var ticket = Seed(assigned)[0];
        SeedSpares();
        var inventory = scope.ServiceProvider.GetRequiredService<AOL_InventoryContext>();
        // 2 are booked against the ticket number, and the stock is lowered to 8 to match.
        inventory.InventoryUsages.Add(new InventoryUsage { ItemCode = "SP-001", UsageType = "Used", UsageDate = DateTime.Now, QuantityUsed = 2, UnitCost = 250, ReferenceDocNo = "TKT-Chiller" });
        inventory.ItemCodeMasters.Single().StockQuantity = 8;
        inventory.SaveChanges();
        SignIn("Priya Raman", "TRAC_Engineer");
        var page = Render<EditTicket>(p => p.Add(x => x.Id, ticket.Id));

        // The one numeric box on the page is the booked row's quantity.
        await page.InvokeAsync(() => page.FindComponent<RadzenNumeric<decimal?>>().Instance.ValueChanged.InvokeAsync(0m));
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.EndsWith("/ticket-home", Navigation.Uri), TimeSpan.FromSeconds(10));
        Assert.Empty(Read(s => s.GetRequiredService<AOL_InventoryContext>().InventoryUsages.AsNoTracking().ToList()));
        // 8 plus the 2 given back makes 10.
        Assert.Equal(10, Read(s => s.GetRequiredService<AOL_InventoryContext>().ItemCodeMasters.AsNoTracking().Single().StockQuantity));
    }

    [Fact]
    public void AssignQueueListsOpenAssignedAndOnHoldSearchesAndOpensTheView()
    {
        // Five tickets, one of them Closed, which the queue leaves out, so four rows show.
        Seed(NewTicket("Chiller", "Assigned"), NewTicket("Boiler", "Assigned"), NewTicket("Pump", "Open"), NewTicket("Fan", "On Hold"), NewTicket("Door", "Closed"));
        SignIn("Sofia Novak", "TRAC_TicketsAdmin");
        var dialog = Render<RadzenDialog>();
        var page = Render<TicketAssign>();
        Assert.Equal(4, page.FindAll(".rz-data-row").Count);

        // The search matches the work location NewTicket built from the title, and it narrows the
        // grid to one row.
        page.Find("input[placeholder='Search ...']").Input("Pump room");
        Assert.Contains("TKT-Pump", Assert.Single(page.FindAll(".rz-data-row")).TextContent);
        page.Find("input[placeholder='Search ...']").Input("Chiller room");
        Assert.Contains("TKT-Chiller", Assert.Single(page.FindAll(".rz-data-row")).TextContent);

        // The row's button opens that ticket's view in the dialog.
        page.Find(".rz-data-row button").Click();
        dialog.WaitForAssertion(() => Assert.Contains("Ticket No: TKT-Chiller", dialog.Markup));
    }

    [Fact]
    public void TicketViewShowsTheTicketWithItsSparesAndPrints()
    {
        var ticket = Seed(NewTicket("Chiller", "Closed"))[0];
        SeedSpares();
        var inventory = scope.ServiceProvider.GetRequiredService<AOL_InventoryContext>();
        // 2 at 250 gives the 500 the view shows.
        inventory.InventoryUsages.Add(new InventoryUsage { ItemCode = "SP-001", UsageDate = DateTime.Now, QuantityUsed = 2, UnitCost = 250, ReferenceDocNo = "TKT-Chiller" });
        inventory.SaveChanges();
        SignIn("Asha Patel", "TRAC_Admin");

        var page = Render<TicketView>(p => p.Add(x => x.Id, ticket.Id));
        // Printing goes through the JS window.print call, which is made once.
        page.FindAll("button").Single(b => b.TextContent.Contains("Print")).Click();

        // Cells are read in page order, and the four starting at the Equipment ID label hold its
        // value, the name label and the name.
        var equipment = page.FindAll("td").Select(td => td.TextContent.Trim()).SkipWhile(t => t != "Equipment ID:").Take(4);
        Assert.Equal(new[] { "Equipment ID:", "EQ-Chiller", "Equipment Name:", "Chiller unit" }, equipment);
        Assert.Contains("₹ 500", page.Markup);
        Assert.Single(JSInterop.Invocations["window.print"]);
    }

    [Fact]
    public void DeleteIsOfferedToAdminAndRemovesTheTicket()
    {
        Seed(NewTicket("Chiller", "Open"), NewTicket("Boiler", "Open"));
        SignIn("Asha Patel", "TRAC_Admin");
        var dialog = Render<RadzenDialog>();
        var page = Render<Tickets>();

        // The first danger button belongs to the first listed ticket, Chiller, which the check
        // below expects to be gone.
        page.FindAll("button.rz-danger")[0].Click();
        // The confirmation renders asynchronously, so the test waits for its OK button to appear.
        dialog.WaitForState(() => dialog.FindAll("button").Any(b => b.TextContent.Contains("Ok")));
        dialog.FindAll("button").First(b => b.TextContent.Contains("Ok")).Click();

        page.WaitForAssertion(() => Assert.DoesNotContain("Chiller not working", page.Markup));
        Assert.Equal("TKT-Boiler", SavedTickets().Single().TicketNumber);
    }

    [Fact]
    public async Task ExportButtonDownloadsAnExcelFileOfTheListedTickets()
    {
        Seed(NewTicket("Chiller", "Open"), NewTicket("Boiler", "Closed"));
        SignIn("Asha Patel", "TRAC_Admin");
        // The list takes its filter from the query string, so navigation comes first, and only the
        // closed ticket is listed.
        Navigation.NavigateTo("/tickets?filter=closed");
        var page = Render<Tickets>();
        // Click is raised with no item, which is the split button's main export.
        await page.InvokeAsync(() => page.FindComponent<RadzenSplitButton>().Instance.Click.InvokeAsync(null));

        // downloadFile receives the file name as its first argument and the bytes as its third.
        var download = JSInterop.Invocations["downloadFile"].Single().Arguments;
        using var workbook = new XLWorkbook(new MemoryStream((byte[])download[2]));
        var sheet = workbook.Worksheet(1);
        Assert.Equal("Tickets.xlsx", download[0]);
        // A header plus one closed ticket ends at row 2. The ticket number is in column 2, and the
        // attachment columns are left out of the sheet.
        Assert.Equal(2, sheet.LastRowUsed().RowNumber());
        Assert.Equal("TKT-Boiler", sheet.Cell(2, 2).GetString());
        Assert.DoesNotContain(sheet.Row(1).CellsUsed(), c => c.GetString() is "WorkPermitAttachment" or "Ccfattachment" or "AttachmentFile");
    }

    [Fact]
    public async Task ExportEndpointsGiveCsvAndExcelFiles()
    {
        Seed(NewTicket("Chiller", "Open"), NewTicket("Boiler", "Closed"));
        var client = factory.CreateClient();

        // $select cuts the CSV to two columns and $filter cuts it to the closed ticket. The Excel
        // call has neither, so its sheet holds a header and both tickets.
        var csv = await client.GetStringAsync("/export/AOL_TICKET/tickets/csv(fileName='Tickets')?$filter=" + Uri.EscapeDataString("i => i.TicketStatus == \"Closed\"") + "&$select=TicketNumber,TicketStatus");
        var excel = await client.GetAsync("/export/AOL_TICKET/tickets/excel(fileName='Tickets')");

        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        Assert.Equal(new[] { "\"TicketNumber\",\"TicketStatus\"", "\"TKT-Boiler\",\"Closed\"" }, csv.Trim().Split('\n').Select(l => l.Trim()));
        Assert.Equal("Tickets.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        Assert.Equal(3, workbook.Worksheet(1).LastRowUsed().RowNumber());
    }

    [Fact]
    public void ManagementHubReachesEveryTicketPage()
    {
        SignIn("Asha Patel", "TRAC_Admin");
        // Collects every route template in the app assembly through the RouteAttribute on its
        // types.
        var routes = typeof(Tickets).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<RouteAttribute>()).Select(r => r.Template).ToHashSet();
        var hub = Render<TicketHome>();

        // Each button is clicked in turn, and the path it navigated to is recorded.
        var reached = hub.FindAll("button").Select(b => { b.Click(); return new Uri(Navigation.Uri).AbsolutePath; }).ToList();

        Assert.All(reached, path => Assert.Contains(path, routes));
        // Every reached path must be a route, and these four must be among the reached paths.
        Assert.Subset(reached.ToHashSet(), new HashSet<string> { "/tickets", "/ticket-assign", "/ticket-report", "/equipment-history-card" });
        Assert.Contains("/ticket-home", routes);
        Assert.Contains("/ticket-user-home", routes);
    }

    [Fact]
    public void MtbfPageCountsTicketsDowntimeAndMttrOfTheEquipment()
    {
        // One closed ticket on EQ-001 whose work ended four hours after creation, while the open
        // Boiler ticket has another equipment id.
        var closed = NewTicket("Chiller", "Closed");
        closed.EquipmentId = "EQ-001";
        closed.CreatedAt = DateTime.Now.AddHours(-6);
        closed.WorkEndTime = closed.CreatedAt.AddHours(4);
        Seed(closed, NewTicket("Boiler", "Open"));
        var equipment = scope.ServiceProvider.GetRequiredService<AOL_EQUIPMENT_MASTERContext>();
        equipment.EquipmentMasters.RemoveRange(equipment.EquipmentMasters);
        equipment.EquipmentMasters.AddRange(new EquipmentMaster { EquipmentNumber = "EQ-001", LabName = "Lab 1" }, new EquipmentMaster { EquipmentNumber = "EQ-002", LabName = "Lab 1" });
        equipment.SaveChanges();
        SignIn("Asha Patel", "TRAC_Admin");

        var page = Render<EquipmentHistoryCard>();

        var kpis = page.FindAll(".kpi-card h2").Select(h => h.TextContent.Trim()).ToList();
        // The first five tiles are compared in page order. The closed ticket's four hours show as
        // downtime and, over its single repair, as a 4.00-hour mean.
        Assert.Equal(new[] { "2", "2", "4HRS", "0%", "4.00 Hrs" }, kpis.Take(5));
    }

    [Fact]
    public async Task FilteredTicketsTakeWholeDaysAndTheGivenLocationAndDepartment()
    {
        // Creation times are one hour into the day, late on the next day, and one minute past the
        // end of that next day.
        var day = new DateTime(2026, 3, 10);
        var early = NewTicket("Early", "Open"); early.CreatedAt = day.AddHours(1);
        var late = NewTicket("Late", "Open"); late.CreatedAt = day.AddDays(1).AddHours(23); late.DepartmentName = "HVAC";
        var after = NewTicket("After", "Open"); after.CreatedAt = day.AddDays(2).AddMinutes(1);
        Seed(early, late, after);
        var service = scope.ServiceProvider.GetRequiredService<AOL_TICKETService>();

        // A start at midday still finds the early ticket and an end on the next day still finds
        // the late one, so whole days are taken; the ticket after them is left out.
        var all = await service.GetFilteredTickets(day.AddHours(12), day.AddDays(1), null, null);
        // A department narrows the result to the one HVAC ticket and a location to the one
        // matching room, while null leaves that field unfiltered.
        var hvac = await service.GetFilteredTickets(day, day.AddDays(2), null, "HVAC");
        var room = await service.GetFilteredTickets(day, day.AddDays(2), "Early room", null);

        Assert.Equal(new[] { "TKT-Early", "TKT-Late" }, all.Select(t => t.TicketNumber).Order());
        Assert.Equal("TKT-Late", Assert.Single(hvac).TicketNumber);
        Assert.Equal("TKT-Early", Assert.Single(room).TicketNumber);
    }
}
