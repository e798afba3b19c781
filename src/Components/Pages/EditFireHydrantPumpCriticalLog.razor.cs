/*
 * Edits one fire hydrant pump critical log in a Radzen dialog. The log is loaded by LogId, stamped
 * with a review time, then saved through UpdateFireHydrantPumpCriticalLog, closing the dialog with
 * the log on success or with null on cancel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;

namespace BriviTro.Components.Pages
{
    public partial class EditFireHydrantPumpCriticalLog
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
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }

        [Parameter]
        public int LogId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            fireHydrantPumpCriticalLog = await LANRAVEX_Checklist2Service.GetFireHydrantPumpCriticalLogByLogId(LogId);
            // ReviewedDatetime is set to the server's local time when the dialog opens, not when
            // it is saved, and it is written back only if the user submits.
            fireHydrantPumpCriticalLog.ReviewedDatetime = DateTime.Now;
        }

        protected bool errorVisible;
        protected BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog fireHydrantPumpCriticalLog;

        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // On any exception the dialog stays open and errorVisible is raised for the error
                // display.
                await LANRAVEX_Checklist2Service.UpdateFireHydrantPumpCriticalLog(LogId, fireHydrantPumpCriticalLog);
                DialogService.Close(fireHydrantPumpCriticalLog);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        List<string> status = new List<string>()
        {
            "Approved",
            "Rejected"
        };
    }
}
