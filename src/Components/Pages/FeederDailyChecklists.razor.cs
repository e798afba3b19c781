/*
 * Blazor page, open only to signed-in users, that lists feeder daily checklist records in a Radzen
 * grid and lets users search, add, edit, delete and export them. Each query goes to the injected
 * checklist service as a dynamic LINQ filter string and replaces the shared feederDailyChecklists
 * sequence. Search, the pending filter and the PDF export all read or overwrite that one field, so
 * an export covers whatever the last query returned. Add, edit and delete run through Radzen
 * dialogs, and add and delete then reload the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Authorization;
using BriviTro.Models.LANRAVEX_Checklist;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/feeder-daily-checklists")]
    public partial class FeederDailyChecklists : ComponentBase
    {
        /// <summary>
        /// Initializes the JSRuntime dependency.
        /// </summary>
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Initializes the NavigationManager dependency.
        /// </summary>
        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Initializes the DialogService dependency.
        /// </summary>
        [Inject]
        protected DialogService DialogService { get; set; }

        /// <summary>
        /// Initializes the TooltipService dependency.
        /// </summary>
        [Inject]
        protected TooltipService TooltipService { get; set; }

        /// <summary>
        /// Initializes the ContextMenuService dependency.
        /// </summary>
        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        /// <summary>
        /// Initializes the NotificationService dependency.
        /// </summary>
        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Initializes the AOL_ChecklistService dependency.
        /// <div class="info">
        /// AOL Checklist Service
        /// </div>
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        /// <summary>
        /// Initializes the SecurityService dependency.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Current result set bound to the grid; every query replaces it wholesale.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist> feederDailyChecklists;

        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist> grid0;

        /// <summary>
        /// Starts empty, so the first load's Contains tests pass for any non-null field and rows
        /// are not narrowed by search.
        /// </summary>
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null Value into an empty string rather than null.
            search = $"{args.Value}";

            // Returns to the first page so the user is not left past the end of a shorter result.
            await grid0.GoToPage(0);

            // The @0 placeholder binds the term as a parameter; a row stays if any of the six text
            // fields contains it, e.g. "A1" keeps a row whose PanelName is "PA1".
            feederDailyChecklists = await AOL_ChecklistService.GetFeederDailyChecklists(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.TimeSlot.Contains(@0) || i.PanelName.Contains(@0) || i.Remark.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search }
            });
        }

        protected override async Task OnInitializedAsync()
        {
            feederDailyChecklists = await AOL_ChecklistService.GetFeederDailyChecklists(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.TimeSlot.Contains(@0) || i.PanelName.Contains(@0) || i.Remark.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search }
            });
        }

        protected async Task ShowPending()
        {
            // Keeps only rows whose Remark is exactly "Pending"; this ignores the current search
            // term rather than combining with it.
            feederDailyChecklists = await AOL_ChecklistService.GetFeederDailyChecklists(new Query { Filter = @$"i => i.Remark == ""Pending""" });

            // The page reset comes after the load here, unlike in Search.
            await grid0.GoToPage(0);
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddFeederDailyChecklist>("Add FeederDailyChecklist", null, new DialogOptions { Resizable = false, Draggable = false});
            // Reloads once the dialog closes, whether or not a record was added.
            await grid0.Reload();
        }
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist> args)
        {
            await DialogService.OpenAsync<EditFeederDailyChecklist>("Edit FeederDailyChecklist", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false});
        }
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist feederDailyChecklist)
        {
            try
            {
                // Confirm yields a nullable bool, so closing the dialog gives null and, like "No",
                // deletes nothing.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    
                    var deleteResult = await AOL_ChecklistService.DeleteFeederDailyChecklist(id:feederDailyChecklist.Id);

                    // The grid reloads only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, delete or reload ends here with this one generic
                // message.
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete FeederDailyChecklist" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            var exportData = feederDailyChecklists?.ToList();
            // Nothing loaded yet or an empty result means no file is produced.
            if (exportData == null || !exportData.Any())
            {
                return;
            }
            // Only the "pdf" item acts; any other value falls through and does nothing.
            if (args?.Value == "pdf")
            {
                var pdfBytes = AOL_ChecklistService.ExportFeederDailyChecklistsToPDF(exportData);
                // The bytes are sent as base64 text through JS interop; the browser function
                // downloadFileFromBase64 receives them with the file name to save.
                var base64 = Convert.ToBase64String(pdfBytes);
                await JSRuntime.InvokeVoidAsync(
                    "downloadFileFromBase64",
                    "FeederDailyChecklistReport.pdf",
                    base64
                );
            }
            return;
        }
    }
}
