/*
 * Loads one daily detector checklist by the Id parameter, stamps its review time, and lets the
 * user save or discard it from a dialog. OnInitializedAsync fills the shared
 * dailyChecklistDetector field. FormSubmit sends that same object back to the service and closes
 * the dialog with it as the result. CancelButtonClick closes the dialog with null.
 */
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.IdentityModel.Tokens;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]

    [Microsoft.AspNetCore.Components.Route("/edit-daily-checklist-detector")]
    public partial class EditDailyChecklistDetector
    {
        [Microsoft.AspNetCore.Components.Inject]
        protected IJSRuntime JSRuntime { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        
        protected NavigationManager NavigationManager { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        
        protected DialogService DialogService { get; set; }


        [Microsoft.AspNetCore.Components.Inject]
        protected TooltipService TooltipService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        
        protected ContextMenuService ContextMenuService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        
        protected NotificationService NotificationService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }
        [Parameter]
        public int Id { get; set; }

        protected bool errorVisible;
        protected DailyChecklistDetector dailyChecklistDetector;
        private List<string> status = new List<string>
        {
            "Approved","Rejected"
        };

        protected override async Task OnInitializedAsync()
        {


            dailyChecklistDetector = await AOL_ChecklistService.GetDailyChecklistDetectorById(Id);
            // The timestamp is set when the record loads, not when it is saved, so the stored
            // value is the moment the dialog opened.
            dailyChecklistDetector.ReviewedByTimestamp = DateTime.Now;


        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
               
                await AOL_ChecklistService.UpdateDailyChecklistDetector(Id, dailyChecklistDetector);
                // Reached only if the update did not throw, so callers get the edited record back
                // only after a successful save.
                DialogService.Close(dailyChecklistDetector);
            }
            catch (Exception)
            {
                // Any exception is caught here, so the dialog stays open with errorVisible set and
                // nothing is closed.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the caller the edit was cancelled rather than saved.
            DialogService.Close(null);
        }
    }
}
