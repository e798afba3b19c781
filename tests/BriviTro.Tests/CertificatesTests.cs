/*
 * Tests the certificate pages end to end against a shared app factory: adding with a file upload
 * and audit trail, title validation, listing and searching, viewing a stored file over HTTP,
 * editing, admin-only deleting, and CSV/Excel export. Component tests render pages in a bUnit
 * context that shares the DbContexts of one service scope with the test, so rows saved by a page
 * can be read back from that scope. SetCertificates clears the table and seeds rows at the start
 * of each test, so the tests don't depend on each other's data or order.
 */
using System.Text;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Certificate;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

/// <summary>
/// IClassFixture gives every test in this class one Factory instance, so all the tests share the
/// same application and database.
/// </summary>
public class CertificatesTests : IClassFixture<CertificatesTests.Factory>
{
    /// <summary>
    /// Gives AppFactory the argument "certificates"; what that value selects is decided inside
    /// AppFactory.
    /// </summary>
    public class Factory : AppFactory { public Factory() : base("certificates") { } }

    private readonly Factory factory;

    public CertificatesTests(Factory factory) => this.factory = factory;

    /// <summary>
    /// In-memory IBrowserFile for the upload component. OpenReadStream returns a new stream over
    /// the UTF-8 bytes on each call and ignores maxAllowedSize. Size reports the string's character
    /// count.
    /// </summary>
    private class BrowserFile(string name, string text) : IBrowserFile
    {
        public string Name => name;
        public DateTimeOffset LastModified => DateTimeOffset.Now;
        public long Size => text.Length;
        public string ContentType => "text/plain";
        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// Registers the scope's AOL_CertificateContext and Audit_TrailContext as singletons, so the
    /// page saves through the very context instances the test later queries. Loose JS interop lets
    /// Radzen's JavaScript calls return defaults instead of failing. The signed-in user has the
    /// given role, TRAC_Admin unless a test passes another.
    /// </summary>
    private BunitContext PageContext(IServiceScope scope, string role = "TRAC_Admin")
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddRadzenComponents();
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_CertificateContext>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<Audit_TrailContext>());
        ctx.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>());
        ctx.Services.AddScoped<LANRAVEX_CertificateService>();
        ctx.Services.AddScoped<Audit_TrailService>();
        ctx.Services.AddScoped<SecurityService>();
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles(role);
        return ctx;
    }

    /// <summary>
    /// Removes every certificate, then saves the given rows, so each test starts from exactly these
    /// rows. The returned list holds the same objects, with any keys the database filled in on
    /// save.
    /// </summary>
    private async Task<List<Certificate>> SetCertificates(params Certificate[] rows)
    {
        using var scope = factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AOL_CertificateContext>();
        context.Certificates.RemoveRange(context.Certificates);
        context.Certificates.AddRange(rows);
        await context.SaveChangesAsync();
        return rows.ToList();
    }

    /// <summary>
    /// Every row gets CertificateId "AOL" and the same uploader. A document text becomes its UTF-8
    /// bytes under the name cert.pdf; with no document, both the bytes and the name stay null.
    /// </summary>
    private static Certificate Row(string title, string remarks, string document = null) =>
        new Certificate { CertificateId = "AOL", Title = title, Remarks = remarks, Document = document == null ? null : Encoding.UTF8.GetBytes(document), DocumentName = document == null ? null : "cert.pdf", UploadedBy = "Priya Raman" };

    /// <summary>
    /// Invokes RadzenUpload's Change callback directly with one wrapped file, inside
    /// page.InvokeAsync so the handler runs on the renderer's dispatcher.
    /// </summary>
    private static Task Upload(IRenderedComponent<AddCertificate> page, string name, string text) =>
        page.InvokeAsync(() => page.FindComponent<RadzenUpload>().Instance.Change.InvokeAsync(new UploadChangeEventArgs { Files = new[] { new Radzen.FileInfo(new BrowserFile(name, text)) } }));

    [Fact]
    public async Task UploadSavesTheCertificateWithItsFileAndTheAuditTrailShowsIt()
    {
        await SetCertificates();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<AddCertificate>();
        page.FindAll("li").First(li => li.TextContent.Trim() == "Calibration").Click();
        await Upload(page, "pump-calibration.pdf", "%PDF pump");
        page.Find("input[name=Remarks]").Change("pump calibration");
        page.Find("form").Submit();

        var saved = scope.ServiceProvider.GetRequiredService<AOL_CertificateContext>().Certificates.AsNoTracking().Single();
        Assert.Equal(("Calibration", "pump-calibration.pdf", "%PDF pump", "Asha Patel", "pump calibration"), (saved.Title, saved.DocumentName, Encoding.UTF8.GetString(saved.Document), saved.UploadedBy, saved.Remarks));
        var audit = (await scope.ServiceProvider.GetRequiredService<Audit_TrailService>().GetAuditTrails(new Query { Filter = $"i => i.EntryId == \"{saved.Id}\" && i.SystemName == \"PM/Calibration Certficate\"" })).ToList();
        Assert.Equal("Calibration", audit.Single(r => r.FieldName == "Title").NewValue);
        Assert.All(audit, r => Assert.Equal(("Asha Patel", null), (r.ChangedBy, r.OldValue)));
    }

    [Fact]
    public async Task UploadWithoutTitleIsNotSaved()
    {
        await SetCertificates();
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<AddCertificate>();
        await Upload(page, "pump-calibration.pdf", "%PDF pump");
        page.Find("form").Submit();

        Assert.Contains("Title is required", page.Markup);
        Assert.Empty(scope.ServiceProvider.GetRequiredService<AOL_CertificateContext>().Certificates);
    }

    [Fact]
    public async Task CertificatesPageListsAndSearches()
    {
        await SetCertificates(Row("Calibration", "pump calibration"), Row("AMC", "chiller contract"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        var page = ctx.Render<Certificates>();
        Assert.Contains("pump calibration", page.Markup);
        Assert.Contains("chiller contract", page.Markup);

        page.Find("input[aria-label='Search by all string columns']").Input("chiller");

        // Search runs asynchronously after Input, so the test waits for the markup to drop the
        // other row.
        page.WaitForAssertion(() => Assert.DoesNotContain("pump calibration", page.Markup));
        Assert.Contains("chiller contract", page.Markup);
    }

    [Fact]
    public async Task ViewFileGivesTheDocumentUnderItsName()
    {
        var rows = await SetCertificates(Row("Calibration", "pump calibration", "%PDF pump"), Row("AMC", "no file"));
        var client = factory.CreateSignedInClient("Asha Patel");

        var file = await client.GetAsync($"/api/upload/certificate-file/{rows[0].Id}");
        var none = await client.GetAsync($"/api/upload/certificate-file/{rows[1].Id}");

        Assert.Equal("%PDF pump", await file.Content.ReadAsStringAsync());
        Assert.Equal("application/pdf", file.Content.Headers.ContentType.MediaType);
        Assert.Equal("cert.pdf", file.Content.Headers.ContentDisposition.FileName);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, none.StatusCode);
    }

    [Fact]
    public async Task EditSavesTheChangesAndKeepsTheFile()
    {
        var rows = await SetCertificates(Row("Calibration", "pump calibration", "%PDF pump"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);

        // The RadzenDialog host is rendered first so the edit dialog opened by the row
        // double-click has somewhere to appear.
        var dialog = ctx.Render<RadzenDialog>();

        ctx.Render<Certificates>().Find("tbody[role=rowgroup] tr td").DoubleClick();
        dialog.WaitForElement("form");
        dialog.FindAll("li").First(li => li.TextContent.Trim() == "PM").Click();
        dialog.Find("input[name=Remarks]").Change("pump PM done");
        dialog.Find("form").Submit();

        var saved = await scope.ServiceProvider.GetRequiredService<LANRAVEX_CertificateService>().GetCertificateById(rows[0].Id);
        // The seeded document and uploader must survive the edit, while the title and remarks
        // change.
        Assert.Equal(("PM", "pump PM done", "%PDF pump", "Priya Raman"), (saved.Title, saved.Remarks, Encoding.UTF8.GetString(saved.Document), saved.UploadedBy));
    }

    [Fact]
    public async Task DeleteIsOfferedToTheAdminOnlyAndRemovesTheCertificate()
    {
        var rows = await SetCertificates(Row("Calibration", "pump calibration"), Row("AMC", "chiller contract"));
        using var scope = factory.Services.CreateScope();
        using (var userCtx = PageContext(scope, "TRAC_User"))
            Assert.Empty(userCtx.Render<Certificates>().FindAll("button.rz-danger"));
        using var ctx = PageContext(scope);
        var dialog = ctx.Render<RadzenDialog>();

        var page = ctx.Render<Certificates>();
        // Clicks the second delete button, which the assertions expect to belong to the AMC row,
        // then confirms with Ok in the dialog.
        page.FindAll("button.rz-danger")[1].Click();
        dialog.WaitForAssertion(() => dialog.FindAll("button").First(b => b.TextContent.Contains("Ok")).Click());

        page.WaitForAssertion(() => Assert.DoesNotContain("chiller contract", page.Markup));
        Assert.Equal(new[] { rows[0].Id }, scope.ServiceProvider.GetRequiredService<AOL_CertificateContext>().Certificates.AsNoTracking().Select(c => c.Id));
    }

    [Fact]
    public async Task ExportButtonOfThePageGivesExcelAndCsv()
    {
        await SetCertificates(Row("Calibration", "pump calibration"), Row("Insurance", "fire cover"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var page = ctx.Render<Certificates>();
        // Searching first shows that the export carries the search, since the CSV fetched below
        // holds the matching row and not the other one.
        page.Find("input[aria-label='Search by all string columns']").Input("Calibration");

        // Clicking the split button's main part, with no item chosen, navigates to the Excel
        // export URL; the CSV item then navigates to the CSV one.
        page.Find(".rz-splitbutton button").Click();
        Assert.Contains("/export/lanravex_certificate/certificates/excel(fileName='Certificates')?", navigation.Uri);
        page.FindAll(".rz-splitbutton li").Single(li => li.TextContent.Trim() == "CSV").Click();
        Assert.Contains("/export/lanravex_certificate/certificates/csv(fileName='Certificates')?", navigation.Uri);
        var csv = await factory.CreateClient().GetStringAsync(new Uri(navigation.Uri).PathAndQuery);
        Assert.Contains("\"pump calibration\"", csv);
        Assert.DoesNotContain("fire cover", csv);
    }

    [Fact]
    public async Task ExportGivesCsvAndExcelFilesOfTheCertificates()
    {
        await SetCertificates(Row("Calibration", "pump calibration", "%PDF pump"));
        using var scope = factory.Services.CreateScope();
        using var ctx = PageContext(scope);
        var service = ctx.Services.GetRequiredService<LANRAVEX_CertificateService>();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var client = factory.CreateClient();

        // Calls the service directly. The CSV export uses an explicit filter and a Select of three
        // columns, so the file has one header line and one quoted data line. The Excel export with
        // a null query covers all fields, and the test reads the header from row 1 and the data
        // from row 2.
        await service.ExportCertificatesToCSV(new Query { Filter = "true", Select = "Title,DocumentName,Remarks" }, "Certificates");
        var csv = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);
        await service.ExportCertificatesToExcel(null, "Certificates");
        var excel = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery);

        Assert.Equal(new[] { "\"Title\",\"DocumentName\",\"Remarks\"", "\"Calibration\",\"cert.pdf\",\"pump calibration\"" }, (await csv.Content.ReadAsStringAsync()).Trim().Split('\n').Select(l => l.Trim()));
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());
        Assert.Equal("Certificates.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        Assert.Equal("Title", workbook.Worksheet(1).Cell(1, 5).GetString());
        Assert.Equal("pump calibration", workbook.Worksheet(1).Cell(2, 11).GetString());
    }
}
