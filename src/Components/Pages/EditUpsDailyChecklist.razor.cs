/*
 * Loads one UPS daily checklist record by LogId when the page initializes and stamps its reviewed
 * time with the local clock. Saving sends the edited record to the service and closes the dialog
 * with it. A failed save leaves the dialog open and sets errorVisible. Cancelling closes the
 * dialog with null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Microsoft.EntityFrameworkCore;

using Microsoft.JSInterop;

using Radzen;
using Radzen.Blazor;

using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-ups-daily-checklist")]
    public partial class EditUpsDailyChecklist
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

        [Parameter]
        public int LogId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // LogId must be set before initialization because it selects the record, and a null
            // result would throw on the next line.
            upsDailyChecklist = await AOL_Checklist2Service.GetUpsDailyChecklistByLogId(LogId);
            // This overwrites the reviewed time each time the page opens, so the value is saved
            // even if the user never changes it.
            upsDailyChecklist.ReviewedDatetime = DateTime.Now;
        }
        protected bool errorVisible;
        protected BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist upsDailyChecklist;

        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                await AOL_Checklist2Service.UpdateUpsDailyChecklist(LogId, upsDailyChecklist);
                // Closing with the record returns the edited object to the caller that opened the
                // dialog.
                DialogService.Close(upsDailyChecklist);
            }
            catch (Exception)
            {
                // Any exception is caught here, and this flag is the only sign that the save
                // failed.
                errorVisible = true;
            }
        }

        List<string> status = new List<string>{"Approved", "Rejected"};

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
    }
}
