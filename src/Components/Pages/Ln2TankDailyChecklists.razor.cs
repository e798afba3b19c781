/*
 * Lists LN2 tank daily checklist records in a Radzen grid for signed-in users, loading them
 * through the checklist service with a text filter. Search, ShowPending and initial load each
 * replace the shared ln2TankDailyChecklists field, and ExportClick turns whatever that field last
 * held into a PDF download. Add and edit open dialog components, while delete asks for
 * confirmation first.
 */
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq;
namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/ln2-tank-daily-checklists")]
    public partial class Ln2TankDailyChecklists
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

        /// <summary>
        /// Shared result of the most recent query, so the export uses the filtered or pending set
        /// currently loaded.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist> ln2TankDailyChecklists;

        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist> grid0;
        /// <summary>
        /// Starts empty so the first load runs the same filter as a search with no text typed.
        /// </summary>
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Resets to the first page before reloading, so a shorter result set isn't shown from
            // a page that no longer exists.
            await grid0.GoToPage(0);

            // @0 in the filter string is bound to FilterParameters[0], so one typed value is
            // tested against all seven text columns with OR.
            ln2TankDailyChecklists = await AOL_Checklist2Service.GetLn2TankDailyChecklists(new Query { Filter = @$"i => i.Location.Contains(@0) || i.ChecklistItem.Contains(@0) || i.WorkingStatus.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected override async Task OnInitializedAsync()
        {
            ln2TankDailyChecklists = await AOL_Checklist2Service.GetLn2TankDailyChecklists(new Query { Filter = @$"i => i.Location.Contains(@0) || i.ChecklistItem.Contains(@0) || i.WorkingStatus.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });


        }

        protected async Task ShowPending()
        {
            // Replaces the search results outright and ignores the current search text.
            ln2TankDailyChecklists = await AOL_Checklist2Service.GetLn2TankDailyChecklists(new Query { Filter = "i => i.ApprovalStatus == \"Pending\"" });
            await grid0.GoToPage(0);

        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // OpenAsync completes when the dialog closes, so the grid reload runs after the add
            // dialog is done.
            await DialogService.OpenAsync<AddLn2TankDailyChecklist>("Add Ln2TankDailyChecklist", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist> args)
        {
            // Passes only the LogId, so the edit dialog works from that key.
            await DialogService.OpenAsync<EditLn2TankDailyChecklist>("Edit Ln2TankDailyChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist ln2TankDailyChecklist)
        {
            try
            {
                // Confirm yields a nullable bool, and comparing with true treats a dismissed
                // dialog the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_Checklist2Service.DeleteLn2TankDailyChecklist(logid:ln2TankDailyChecklist.LogId);

                    // The grid reloads only when the service returns a non-null result, while any
                    // thrown exception goes to the error notification.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to delete Ln2TankDailyChecklist"
                });
            }
        }

        protected async Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // Turns the current results into a list once, so the service receives concrete rows.
            var ln2TankDailyChecklistLst = ln2TankDailyChecklists?.ToList();
            // With nothing loaded or no rows, export returns without producing a file.
            if (ln2TankDailyChecklistLst == null || !ln2TankDailyChecklistLst.Any()) return;

            // Only the "pdf" menu value produces output, and other values do nothing.
            if (args?.Value == "pdf")
            {
                byte[] pdfBytes = AOL_Checklist2Service.ExportLn2TankDailyChecklistsToPDF(ln2TankDailyChecklistLst);
                string base64 = Convert.ToBase64String(pdfBytes);

                // Sends the bytes as base64 to a browser-side function, which receives the file
                // name and the content.
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", "Ln2TankDailyReport.pdf", base64);
            }
        }
    }
}
