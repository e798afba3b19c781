/*
 * Loads all work logs once when the page initialises. It counts two status values and builds two
 * largest-first chart series, by category and by user.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/work-analytical")]
    public partial class WorkAnalytical
    {
        private int InProgressCount;
        private int CompletedCount;
        private List<MISReport.ChartData> CategoryChartData;
        private List<MISReport.ChartData> UserChartData;

        [Inject]
        public AOL_WORKService AOL_WORKService { get; set; }

        // All work logs: by the statuses AddWorkLog/EditWorkLog write, by category, and per user as WorkHome counts them (UpdatedBy).
        protected override async Task OnInitializedAsync()
        {
            var workLogs = (await AOL_WORKService.GetWorkLogs()).ToList();

            // These are exact, case-sensitive matches; logs with any other status are not counted.
            InProgressCount = workLogs.Count(x => x.WorkStatus == "In Progress");
            CompletedCount = workLogs.Count(x => x.WorkStatus == "Completed");

            CategoryChartData = workLogs
                .GroupBy(x => x.WorkCategory)
                .Select(g => new MISReport.ChartData { Category = string.IsNullOrWhiteSpace(g.Key) ? "Unknown" : g.Key, Value = g.Count() })
                .OrderByDescending(x => x.Value)
                .ToList();

            // Blank names are mapped before grouping here, so null, empty and whitespace-only
            // UpdatedBy values merge into one "Unknown" bar. For example, logs by "", null and "
            // " give a single Unknown bar with a value of 3.
            UserChartData = workLogs
                .GroupBy(x => string.IsNullOrWhiteSpace(x.UpdatedBy) ? "Unknown" : x.UpdatedBy)
                .Select(g => new MISReport.ChartData { Category = g.Key, Value = g.Count() })
                .OrderByDescending(x => x.Value)
                .ToList();
        }
    }
}
