/*
 * Shows utility daily checklist records in a Radzen data grid for signed-in users, with text
 * search, add, edit, delete and Excel export. The utilityDailyChecklists field holds the rows: the
 * startup load and Search fill it, and export reads it. grid0 is used to change pages and reload
 * after changes. Dialogs handle adding and editing, and a JavaScript function performs the file
 * download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using BriviTro;
using BriviTro.Models.LANRAVEX_Checklist3;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/utility-daily-checklists")]
    public partial class UtilityDailyChecklists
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
        public LANRAVEX_Checklist3Service AOL_Checklist3Service { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }


        protected string search = "";
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Returns the grid to the first page before requerying, so it does not stay on a page
            // number past the end of a shorter result.
            await grid0.GoToPage(0);

            // The filter is a dynamic LINQ string in which @0 is bound to FilterParameters[0]. A
            // row matches if any of the thirteen text fields contains the search text.
            utilityDailyChecklists = await AOL_Checklist3Service.GetUtilityDailyChecklists(new Query { Filter = @$"i => i.ShiftName.Contains(@0) || i.SectionName.Contains(@0) || i.EquipmentName.Contains(@0) || i.Parameter1.Contains(@0) || i.Value1.Contains(@0) || i.Parameter2.Contains(@0) || i.Value2.Contains(@0) || i.Parameter3.Contains(@0) || i.Value3.Contains(@0) || i.Status.Contains(@0) || i.Remarks.Contains(@0) || i.CheckedBy.Contains(@0) || i.ApprovedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist> utilityDailyChecklists;

        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist> grid0;
        protected override async Task OnInitializedAsync()
        {
            // Runs the same query as Search with the current search value.
            utilityDailyChecklists = await AOL_Checklist3Service.GetUtilityDailyChecklists(new Query { Filter = @$"i => i.ShiftName.Contains(@0) || i.SectionName.Contains(@0) || i.EquipmentName.Contains(@0) || i.Parameter1.Contains(@0) || i.Value1.Contains(@0) || i.Parameter2.Contains(@0) || i.Value2.Contains(@0) || i.Parameter3.Contains(@0) || i.Value3.Contains(@0) || i.Status.Contains(@0) || i.Remarks.Contains(@0) || i.CheckedBy.Contains(@0) || i.ApprovedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Awaiting OpenAsync waits for the add dialog to close, and the grid reloads only after
        /// that.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddUtilityDailyChecklist>("Add UtilityDailyChecklist", null, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist> args)
        {
            // Passes the clicked row's Id to the edit dialog as its "Id" parameter.
            await DialogService.OpenAsync<EditUtilityDailyChecklist>("Edit UtilityDailyChecklist", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions() { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist utilityDailyChecklist)
        {
            try
            {
                // Confirm can return null, so comparing with true treats both cancel and null as
                // "do not delete".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_Checklist3Service.DeleteUtilityDailyChecklist(id:utilityDailyChecklist.Id);

                    // The grid reloads only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                       await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, the delete or the reload ends up here as a
                // generic error notification.
                NotificationService.Notify(new NotificationMessage{Severity = NotificationSeverity.Error,Summary = $"Error",Detail = $"Unable to delete UtilityDailyChecklist"});            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Exports the rows already loaded, which are the current search results. Nothing
            // happens when that list is null or empty.
            var utilityDailyChecklistsToExport = utilityDailyChecklists?.ToList();

            if (utilityDailyChecklistsToExport == null || !utilityDailyChecklistsToExport.Any())
                return;

            // Only the "xlsx" item is handled, and any other value does nothing.
            if (args?.Value == "xlsx")
            {
                var excelBytes = await AOL_Checklist3Service.ExportUtilityDailyChecklistsToExcel(utilityDailyChecklistsToExport);
                // Passes the workbook bytes, file name and spreadsheet MIME type to the browser's
                // downloadFile function.
                await JSRuntime.InvokeVoidAsync("downloadFile", "UtilityDailyChecklists.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excelBytes);
            }
        }
    }
}
