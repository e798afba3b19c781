/*
 * Creates a fire hydrant pump critical log record from a dialog. Initialisation builds a new
 * record with default dates and status. Submit passes it to
 * LANRAVEX_Checklist2Service.CreateFireHydrantPumpCriticalLog and then closes the dialog with that
 * record; a failed save sets errorVisible instead and leaves the dialog open. Cancel closes the
 * dialog with null rather than the record.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;

namespace BriviTro.Components.Pages
{
    public partial class AddFireHydrantPumpCriticalLog
    {
        protected bool errorVisible;
        protected BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog fireHydrantPumpCriticalLog;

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

        protected override async Task OnInitializedAsync()
        {
            // LogDate takes today's date at midnight, while DoneDatetime takes the current time,
            // so the two defaults differ in their time part.
            fireHydrantPumpCriticalLog = new BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog();
            fireHydrantPumpCriticalLog.LogDate = DateTime.Today;
            fireHydrantPumpCriticalLog.DoneDatetime = DateTime.Now;
            fireHydrantPumpCriticalLog.ApprovalStatus = "Pending";
        }

        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await LANRAVEX_Checklist2Service.CreateFireHydrantPumpCriticalLog(fireHydrantPumpCriticalLog);
                DialogService.Close(fireHydrantPumpCriticalLog);
            }
            catch (System.Exception)
            {
                // Any exception from the create call lands here, so DialogService.Close is skipped
                // and the entered values stay on screen.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
    }
}
