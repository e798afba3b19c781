/*
 * Provides helpers for export endpoints. ApplyQuery narrows an entity query from the request's
 * query string using System.Linq.Dynamic.Core string expressions and Entity Framework string
 * includes. Its result, which is non-generic once $select is applied, feeds ToCSV or ToExcel. Both
 * of those run the query, take the simple-typed public properties of the element type as columns,
 * and build the whole file in memory before returning it. The column, formatting and quoting rules
 * are shared by the two writers.
 */
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Text;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Controllers
{
    public partial class ExportController : Controller
    {
        // Applies the $expand, $filter, $orderBy, $skip, $top and $select that Radzen's Query.ToUrl writes.
        public IQueryable ApplyQuery<T>(IQueryable<T> items, IQueryCollection query = null, bool ignoreSelect = false) where T : class
        {
            // With no query collection, the items are returned unchanged.
            if (query != null)
            {
                if (query.ContainsKey("$expand"))
                {
                    // Empty entries are dropped and names are trimmed, so "Lines, ,Owner" becomes
                    // the include paths Lines and Owner.
                    foreach (var property in query["$expand"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        items = items.Include(property.Trim());
                    }
                }

                var filter = query.ContainsKey("$filter") ? query["$filter"].ToString() : null;
                if (!string.IsNullOrEmpty(filter))
                {
                    // The filter text is parsed as a dynamic LINQ expression; text that does not
                    // parse throws.
                    items = items.Where(filter);
                }

                if (query.ContainsKey("$orderBy"))
                {
                    // Sorting is applied before Skip and Take so that paging follows the requested
                    // order.
                    items = items.OrderBy(query["$orderBy"].ToString());
                }

                if (query.ContainsKey("$skip"))
                {
                    // int.Parse throws a FormatException on a non-numeric value.
                    items = items.Skip(int.Parse(query["$skip"].ToString()));
                }

                if (query.ContainsKey("$top"))
                {
                    items = items.Take(int.Parse(query["$top"].ToString()));
                }

                // ignoreSelect keeps the element type T. Otherwise "$select=Id,Name" projects to
                // "new (Id,Name)", a dynamic type, which is why the return type is the non-generic
                // IQueryable.
                if (!ignoreSelect && query.ContainsKey("$select"))
                {
                    return items.Select($"new ({query["$select"]})");
                }
            }

            return items;
        }

        public FileStreamResult ToCSV(IQueryable query, string fileName = null)
        {
            // Columns come from the runtime element type, so after a $select only the selected
            // simple members are exported.
            var columns = GetColumns(query.ElementType);
            var sb = new StringBuilder();

            // Every header and cell is quoted, so commas and line breaks inside values stay within
            // one field.
            sb.AppendLine(string.Join(",", columns.Select(c => Quote(c.Name))));
            foreach (var item in query)
            {
                // Format uses the invariant culture, so 1.5 is written as "1.5" and not "1,5", and
                // null is written as an empty field.
                sb.AppendLine(string.Join(",", columns.Select(c => Quote(Format(c.GetValue(item))))));
            }

            // Encoding.UTF8.GetBytes writes no byte-order mark.
            var result = new FileStreamResult(new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())), "text/csv");
            // Without a name the download is called "Export.csv".
            result.FileDownloadName = (!string.IsNullOrEmpty(fileName) ? fileName : "Export") + ".csv";
            return result;
        }

        public FileStreamResult ToExcel(IQueryable query, string fileName = null)
        {
            var columns = GetColumns(query.ElementType);
            var stream = new MemoryStream();

            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Sheet1");
                for (var c = 0; c < columns.Count; c++)
                {
                    // Row 1 holds the bold headers, and ClosedXML rows and columns are 1-based,
                    // hence c + 1 and data starting at row 2.
                    sheet.Cell(1, c + 1).Value = columns[c].Name;
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                var row = 2;
                foreach (var item in query)
                {
                    for (var c = 0; c < columns.Count; c++)
                    {
                        sheet.Cell(row, c + 1).Value = XLCellValue.FromObject(columns[c].GetValue(item));
                    }
                    row++;
                }

                // Sizing runs after all rows are written so that column widths fit the data as
                // well as the headers.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(stream);
            }

            // Rewinds after SaveAs so the response is read from the start; otherwise it would send
            // zero bytes. The stream is left open for FileStreamResult, which disposes it after
            // writing.
            stream.Position = 0;
            var result = new FileStreamResult(stream, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            result.FileDownloadName = (!string.IsNullOrEmpty(fileName) ? fileName : "Export") + ".xlsx";
            return result;
        }

        /// <summary>
        /// Navigation and collection properties fail IsSimple, so they never become columns.
        /// </summary>
        private static List<PropertyInfo> GetColumns(Type type) =>
            type.GetProperties().Where(p => IsSimple(p.PropertyType)).ToList();

        private static bool IsSimple(Type type)
        {
            // Nullable types are unwrapped so that int? or DateTime? count as simple.
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || underlying == typeof(DateTimeOffset) || underlying == typeof(DateOnly)
                || underlying == typeof(TimeOnly) || underlying == typeof(TimeSpan) || underlying == typeof(Guid);
        }

        private static string Format(object value) =>
            value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "";

        /// <summary>
        /// Embedded quotes are doubled, so a"b becomes "a""b".
        /// </summary>
        private static string Quote(string value) => "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
