/*
 * Provides a create form for a checklist execution detail on an authorized route. On
 * initialization it starts a new, empty record and loads checklist executions and checklist item
 * masters from the service, passing null as the argument. Submitting saves the record through the
 * service and closes the dialog with that record. A failed save sets an error flag instead, and
 * cancelling closes the dialog with null.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Headers;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-checklist-execution-detail")]
    public partial class AddChecklistExecutionDetail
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
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        protected bool errorVisible;
        /// <summary>
        /// The single record the form edits; it is passed whole to the create call and returned as
        /// the dialog result.
        /// </summary>
        protected BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail checklistExecutionDetail;

        /// <summary>
        /// Lookup options for the record's execution and item references, filled once during
        /// initialization.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution> checklistExecutionsForExecutionId;

        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster> checklistItemMastersForItemId;

        protected override async Task OnInitializedAsync()
        {
            checklistExecutionDetail = new BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail();

            checklistExecutionsForExecutionId = await AOL_MASTER_CHECKLISTService.GetChecklistExecutions(null);
            checklistItemMastersForItemId = await AOL_MASTER_CHECKLISTService.GetChecklistItemMasters(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {
                // Close runs only after the create succeeds, so an exception skips it and the
                // dialog stays open with the entered values intact.
                await AOL_MASTER_CHECKLISTService.CreateChecklistExecutionDetail(checklistExecutionDetail);
                DialogService.Close(checklistExecutionDetail);
            }
            catch (System.Exception)
            {
                // The exception itself is discarded, and nothing in this class clears the flag
                // once it is set.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a saved record.
            DialogService.Close(null);
        }
    }
}
