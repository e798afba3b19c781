using System.Text.RegularExpressions;
using Radzen;

namespace BriviTro.Components.Pages
{
    // The $filter of a list's export: the grid's column filters (Radzen writes them as "x => ...") and the query that loaded the
    // list (its search and page filter, "i => ..." with @0 parameters), joined into one lambda with the parameters written in,
    // so that the file holds the rows the list shows
    public static class ListExport
    {
        public static string Filter(string gridFilter, Query listQuery)
        {
            var list = Regex.Replace(Body(listQuery?.Filter), @"\bi\.", "x.");
            for (var n = (listQuery?.FilterParameters?.Length ?? 0) - 1; n >= 0; n--)
                list = list.Replace($"@{n}", "\"" + $"{listQuery.FilterParameters[n]}".Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
            return $"x => ({Body(gridFilter)}) && ({list})";
        }

        private static string Body(string filter) =>
            string.IsNullOrEmpty(filter) ? "true" : filter.Contains("=>") ? filter.Substring(filter.IndexOf("=>") + 2) : filter;
    }
}
