/*
 * Code-behind for an authorized page that lists fire alarm system checklist records in a Radzen
 * grid and lets users search them, narrow them to pending approvals, add, edit, delete and export
 * them to PDF. Search, the pending filter and the first load each replace the list held in
 * fireAlarmSystemChecklists. Export reads that same list, so the PDF contains whatever the most
 * recent query returned.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.LANRAVEX_Checklist2;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/fire-alarm-system-checklists")]
    public partial class FireAlarmSystemChecklists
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
        public LANRAVEX_Checklist2Service AOL_Checklist2Service { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist> fireAlarmSystemChecklists;

        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist> grid0;
        /// <summary>
        /// Starts empty, so the first load's Contains filter accepts any text value in the searched
        /// fields.
        /// </summary>
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating the value turns a null into an empty string rather than a null filter
            // parameter.
            search = $"{args.Value}";

            // The grid goes back to page 0 before the new results arrive, so the user is not left
            // on a page past the end of a shorter result set.
            await grid0.GoToPage(0);

            // @0 is bound to FilterParameters[0]. A record matches if any one of the seven text
            // fields contains the search text.
            fireAlarmSystemChecklists = await AOL_Checklist2Service.GetFireAlarmSystemChecklists(new Query
            {
                    Filter = @"i => i.Location.Contains(@0) || i.WorkingStatus.Contains(@0) || i.DeviceLoopFault.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                    FilterParameters = new object[] { search }
                });
        }
        protected override async Task OnInitializedAsync()
        {
            fireAlarmSystemChecklists = await AOL_Checklist2Service.GetFireAlarmSystemChecklists(new Query
                {
                    Filter = @"i => i.Location.Contains(@0) || i.WorkingStatus.Contains(@0) || i.DeviceLoopFault.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                    FilterParameters = new object[] { search }
                });
        }

        /// <summary>
        /// Ignores the current search text and keeps only records whose ApprovalStatus is exactly
        /// "Pending".
        /// </summary>
        protected async Task ShowPending()
        {
            fireAlarmSystemChecklists = await AOL_Checklist2Service.GetFireAlarmSystemChecklists(new Query
            {
                Filter = "i => i.ApprovalStatus == \"Pending\""
            });
            // Unlike Search, this resets to page 0 after the new list is loaded.
            await grid0.GoToPage(0);
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddFireAlarmSystemChecklist>("Add FireAlarmSystemChecklist", null, new DialogOptions { Resizable = false, Draggable = false });
            // Reloads after the dialog closes, whether or not a record was saved.
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist> args)
        {
            // The dialog receives the record's LogId as a parameter. The grid is not reloaded
            // afterwards.
            await DialogService.OpenAsync<EditFireAlarmSystemChecklist>("Edit FireAlarmSystemChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist fireAlarmSystemChecklist)
        {
            try 
            {
                // Confirm returns a nullable bool, and comparing with true treats a dismissed
                // dialog (null) as a refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_Checklist2Service.DeleteFireAlarmSystemChecklist(fireAlarmSystemChecklist.LogId);

                    // A null delete result skips the reload.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from confirming, deleting or reloading ends up here as a generic
                // error notification.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete FireAlarmSystemChecklist" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // The list is copied once, so the emptiness check and the export work on the same
            // snapshot.
            var fireAlarmSystemChecklistsToExport = fireAlarmSystemChecklists?.ToList();
            if (fireAlarmSystemChecklistsToExport == null || !fireAlarmSystemChecklistsToExport.Any())
            {
                return;
            }
            
            // Only the "pdf" item produces output; any other value does nothing.
            if (args?.Value == "pdf")
            {
                var pdfBytes = AOL_Checklist2Service.ExportFireAlarmSystemChecklistsToPDF(fireAlarmSystemChecklistsToExport);
                // The bytes are base64-encoded so they can pass through JS interop to the
                // downloadFileFromBase64 function.
                var pdfBase64 = Convert.ToBase64String(pdfBytes);
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", "FireAlarmSystemReport.pdf", pdfBase64);
            }
        }

    }
}
