/*
 * Code-behind for a Blazor dashboard page that summarises audit actions. On initialisation it
 * loads audit actions through the injected service, derives total, open, closed and overdue counts
 * from them in memory, then fetches per-zone and per-action-type aggregates from the same service.
 * The other methods only navigate to related pages, and the two nested classes hold the aggregate
 * rows.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    public partial class SafetyHome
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
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected IEnumerable<BriviTro.Models.AOL_AuditActions.AuditAction> auditActions;

        private int TotalCount;
        private int OpenCount;
        private int CompletedCount;
        private int OverdueCount;
        private List<ZoneStatusCount> zoneData;
        private List<ActionTypeCount> actionTypeData;

        protected override async Task OnInitializedAsync()
        {
            auditActions = await AOL_AuditActionsService.GetAuditActions(new Query { Filter = @"true" });

            // Must follow the assignment above, because CalculateCounts reads auditActions and
            // returns early while it is null.
            CalculateCounts();

            zoneData = await AOL_AuditActionsService.GetZoneStatusCounts();
            actionTypeData = await AOL_AuditActionsService.GetActionTypeCounts();
        }

        private void CalculateCounts()
        {
            // On null the four counts keep their default of zero.
            if (auditActions == null)
            {
                return;
            }

            TotalCount = auditActions.Count();
            OpenCount = auditActions.Count(x => x.ActionStatus == "Open");
            // Only the exact, case-sensitive status "Closed" counts as completed, so other
            // statuses add to TotalCount alone: 4 Open, 5 Closed and 1 other give 10, 4 and 5.
            CompletedCount = auditActions.Count(x => x.ActionStatus == "Closed");

            // An action is overdue only if it has a due date strictly before today and is not
            // Closed, so one due today is not overdue.
            OverdueCount = auditActions.Count(x =>
                x.ClosureDueDate.HasValue &&
                x.ClosureDueDate.Value < DateTime.Today &&
                x.ActionStatus != "Closed");
        }

        private void NavigateToAudit(string filter)
        {
            // The given filter becomes the filter query parameter of the audit actions page.
            NavigationManager.NavigateTo($"/audit-actions?filter={filter}");
        }

        protected void add()
        {
            NavigationManager.NavigateTo("/upload-audit-actions");
        }

        protected void all()
        {
            NavigationManager.NavigateTo("/audit-actions");
        }

        public class ZoneStatusCount
        {
            public string Zone { get; set; }
            public int OpenCount { get; set; }
            public int ClosedCount { get; set; }
        }

        public class ActionTypeCount
        {
            public string ActionType { get; set; }
            public int Count { get; set; }
        }
    }
}
