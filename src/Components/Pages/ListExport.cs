using System.Text.RegularExpressions;
using Radzen;

namespace BriviTro.Components.Pages
{
    // The $filter of a list's export: the grid's column filters (Radzen writes them as "x => ...") and the queries that loaded the
    // list (its search and page filter, "i => ..." with @0, @1 parameters), joined into one lambda with the parameters written in,
    // so that the file holds the rows the list shows
    public static class ListExport
    {
        public static string Filter(string gridFilter, params Query[] listQueries)
        {
            var parts = new List<string> { Body(gridFilter) };
            foreach (var query in listQueries.Where(q => q != null))
            {
                var body = Regex.Replace(Body(query.Filter), @"\bi\.", "x.");
                for (var n = (query.FilterParameters?.Length ?? 0) - 1; n >= 0; n--)
                    body = body.Replace($"@{n}", "\"" + $"{query.FilterParameters[n]}".Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                parts.Add(body);
            }
            return $"x => ({string.Join(") && (", parts)})";
        }

        private static string Body(string filter) =>
            string.IsNullOrEmpty(filter) ? "true" : filter.Contains("=>") ? filter.Substring(filter.IndexOf("=>") + 2) : filter;
    }
}
