/*
 * Loads work logs with a null filter when the page initializes, then reduces that one list into
 * category counters and a per-user tally for the dashboard. The counters and user list are
 * computed only after the load finishes. Navigation helpers pass a category or user name to the
 * work-log list as escaped query values, and a dialog lets the user add new work.
 */
using BriviTro.Models.LANRAVEX_WORK;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using System.Security.Claims;


namespace BriviTro.Components.Pages;

[Microsoft.AspNetCore.Authorization.Authorize]
[Route("/work-home")]
public partial class WorkHome
{
    [Inject]
    protected IJSRuntime JSRuntime { get; set; }
    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    protected DialogService DialogService { get; set; }
    [Inject]
    protected TooltipService TooltipService { get; set; }
    [Inject]
    protected ContextMenuService ContextMenuService { get; set; }
    [Inject]
    protected NotificationService NotificationService { get; set; }

    [Inject]
    public AOL_WORKService AOL_WORKService { get; set; }

    protected IEnumerable<WorkLog> workLogs;
    [Parameter]
    [SupplyParameterFromQuery]
    public string filter { get; set; }

    private int TotalCount;
    private int RMCount;
    private int ImprovementCount;
    private int PMCount;
    private int KaizenCount;
    private int QMSCount;
    [Inject]
    protected SecurityService Security { get; set; }
    protected override async System.Threading.Tasks.Task OnInitializedAsync()
    {
        // The bound filter query value is not used here.
        workLogs = await AOL_WORKService.GetWorkLogs(filter: null);
        CalculateDashboard();
    }

    private List<UserWork> UserWorkList = new List<UserWork>();

    private void CalculateDashboard()

        {
            // If nothing loaded, the counters keep their current values (zero on first load) and
            // the user list stays empty.
            if (workLogs == null)
                return;

            // Materialized once so the counts and the grouping below reuse one list.
            var list = workLogs.ToList();

            TotalCount = list.Count;

            // R&M needs an exact match after trimming and lowercasing, while the other buckets
            // match substrings.
            RMCount = list.Count(x =>
                !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                x.WorkCategory.Trim().ToLower() == "r&m"
            );

            ImprovementCount = list.Count(x =>
                !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                x.WorkCategory.ToLower().Contains("improvement")
            );

            // A substring match lets one log land in several buckets: "PM Kaizen" adds to both
            // PMCount and KaizenCount, and "Equipment" contains "pm".
            PMCount = list.Count(x =>
                !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                (x.WorkCategory.ToLower().Contains("pm") ||
                 x.WorkCategory.ToLower().Contains("calibration"))
            );

            KaizenCount = list.Count(x =>
                !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                x.WorkCategory.ToLower().Contains("kaizen")
            );

            QMSCount = list.Count(x =>
                !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                x.WorkCategory.ToLower().Contains("qms")
            );
        // ⭐ USER WORK DATA CREATE
        UserWorkList = list
            .GroupBy(x =>
                string.IsNullOrWhiteSpace(x.UpdatedBy)
                ? "Unknown"
                : x.UpdatedBy)
            .Select(g => new UserWork
            {
                UserName = g.Key,
                Count = g.Count()
            })
            .OrderByDescending(x => x.Count)
            .ToList();
    }

    private void NavigateUserFilter(string userName)
    {
        // Escaping keeps spaces and ampersands in the name intact; false asks for client-side
        // navigation without a forced reload.
        NavigationManager.NavigateTo(
            $"/work-logs?user={Uri.EscapeDataString(userName)}",
            false
        );
    }
    private void NavigateWithFilter(string category)
    {
        // Escaping turns "R&M" into "R%26M" so the ampersand stays in the value.
        NavigationManager.NavigateTo($"/work-logs?filter={Uri.EscapeDataString(category)}");
    }
    protected void worklog()
    {
        NavigationManager.NavigateTo("/work-logs");
    }


    protected async Task addwork()
    {
        // The dialog result is not read, and the counts are not recalculated after it closes.
        await DialogService.OpenAsync<AddWorkLog>("Add New Work", null,
                   new DialogOptions()
                   {
                       Width = "720px",
                       Height = "720px",
                       CloseDialogOnOverlayClick = true
                   });
    }

    public class UserWork
    {
        public string UserName { get; set; }
        public int Count { get; set; }
    }
}
