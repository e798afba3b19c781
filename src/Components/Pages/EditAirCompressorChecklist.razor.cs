/*
 * Loads an air compressor checklist by log id into an edit dialog, stamps the review time and
 * saves it back through the checklist service. A successful save closes the dialog and returns the
 * edited checklist. Cancel closes it with null. A failed save only sets an error flag and leaves
 * the dialog open.
 */
using BriviTro.Components.Layout;
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Radzen;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Web;

namespace BriviTro.Components.Pages
{
    public partial class EditAirCompressorChecklist
    {
        /// <summary>
        /// Set true when the update throws and not cleared anywhere in this class, so it stays set
        /// after a later successful retry.
        /// </summary>
        protected bool errorVisible;
        protected AirCompressorChecklist airCompressorChecklist;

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
        [Parameter]
        public int LogId { get; set; }
        protected override async Task OnInitializedAsync()
        {
            airCompressorChecklist = await AOL_Checklist2Service.GetAirCompressorChecklistByLogId(LogId);
            // The review time is stamped on load, not on submit, so the saved value records when
            // the dialog opened.
            airCompressorChecklist.ReviewedDatetime = DateTime.Now;
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await AOL_Checklist2Service.UpdateAirCompressorChecklist(LogId, airCompressorChecklist);
                // The edited object is handed back to the dialog's opener, which can tell it from
                // the null result of a cancel.
                DialogService.Close(airCompressorChecklist);
            }
            catch (Exception ex)
            {
                errorVisible = true;
            }
        }
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Fixed set of two status strings.
        /// </summary>
        private List<string> status = new List<string>() { 
        "Approved",
        "Rejected",
         };      
    }
}
