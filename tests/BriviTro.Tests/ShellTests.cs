/*
 * Checks the app shell without rendering any page. It sends a signed-out request over HTTP, and it
 * calls ExportController's query and file methods directly on a small in-memory row set.
 */
using System.Net;
using BriviTro.Controllers;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Primitives;
using Radzen;

namespace BriviTro.Tests;

public class ShellTests : IClassFixture<ShellTests.Factory>
{
    public class Factory : AppFactory { public Factory() : base("shell") { } }

    public record Row(int Id, string Name, DateTime Date);

    private readonly Factory factory;

    public ShellTests(Factory factory) => this.factory = factory;

    /// <summary>
    /// The dates are out of id order, which tests sorting, and one name holds double quotes, which
    /// tests CSV escaping.
    /// </summary>
    private static readonly IQueryable<Row> Rows = new[]
    {
        new Row(1, "Feeder", new DateTime(2026, 1, 3)),
        new Row(2, "Chiller", new DateTime(2026, 1, 1)),
        new Row(3, "Boiler \"B\"", new DateTime(2026, 1, 2)),
    }.AsQueryable();

    [Fact]
    public async Task SignedOutPageRequestIsSentToAccountLogin()
    {
        // Redirects are not followed, so the first response and its Location header can be
        // inspected.
        var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await client.GetAsync("/user-manual");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("/Account/Login?redirectUri=", response.Headers.Location.PathAndQuery);
    }

    [Fact]
    public void ApplyQueryHonoursRadzenQueryUrl()
    {
        // Radzen's Query builds the URL, which is parsed back into a query collection as a request
        // would carry it. Id > 1 keeps rows 2 and 3, Date desc puts 3 first because its date is
        // later, and Top 1 keeps only 3.
        var url = new Query { Filter = "i => i.Id > 1", OrderBy = "Date desc", Top = 1 }.ToUrl("export/x/rows/csv");
        var query = new QueryCollection(Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri("http://h/" + url).Query));

        var result = new ExportController().ApplyQuery(Rows, query).Cast<Row>().ToList();

        Assert.Equal(new[] { 3 }, result.Select(r => r.Id));
        // A filter of plain true keeps all three rows.
        Assert.Equal(3, new ExportController().ApplyQuery(Rows, new QueryCollection(new Dictionary<string, StringValues> { ["$filter"] = "true" })).Cast<Row>().Count());
    }

    [Fact]
    public void ToCsvAndToExcelGiveFilesWithTheRows()
    {
        var controller = new ExportController();

        // A header and three rows make four lines, and the embedded quotes come out doubled inside
        // the quoted field.
        var csv = new StreamReader(controller.ToCSV(Rows, "rows").FileStream).ReadToEnd().Trim().Split('\n');
        var excel = controller.ToExcel(Rows, "rows");
        using var workbook = new XLWorkbook(excel.FileStream);
        var sheet = workbook.Worksheet(1);

        Assert.Equal("\"Id\",\"Name\",\"Date\"", csv[0].Trim());
        Assert.Equal(4, csv.Length);
        Assert.Contains("\"Boiler \"\"B\"\"\"", csv[3]);
        Assert.Equal("rows.xlsx", excel.FileDownloadName);
        // The sheet keeps source order, so the second row lands in row 3, and the date column
        // reads back as a date.
        Assert.Equal("Name", sheet.Cell(1, 2).GetString());
        Assert.Equal("Chiller", sheet.Cell(3, 2).GetString());
        Assert.Equal(new DateTime(2026, 1, 2), sheet.Cell(4, 3).GetDateTime());
    }
}
