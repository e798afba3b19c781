/*
 * Code-behind for a Blazor page that shows fire hydrant pump critical log records in a Radzen data
 * grid. On start it loads records through the injected checklist service, using a dynamic LINQ
 * filter over eight text fields with the current search text. Search runs the same query again
 * after moving the grid back to page one. ShowPending replaces the list with records whose
 * approval status is "Pending". Add, edit and delete open dialogs, and export hands the loaded
 * records to the service's PDF exporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    public partial class FireHydrantPumpCriticalLogs
    {
        /// <summary>
        /// Record list the grid binds to; each loading method replaces it as a whole.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog> fireHydrantPumpCriticalLogs;

        /// <summary>
        /// Set by the markup when the grid renders; the handlers below call it, so they expect the
        /// grid to exist.
        /// </summary>
        protected Radzen.Blazor.RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog>? grid0;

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
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Starts empty, so the first load passes an empty string to every Contains test.
        /// </summary>
        protected string search = "";
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null Value into an empty string.
            search = $"{args.Value}";

            await grid0.GoToPage(0);

            // Every field is tested against the same @0 parameter and the results are OR-ed, so
            // searching "PUMP-03" returns any row with that text in, say, IdNumber or Remark.
            fireHydrantPumpCriticalLogs = await LANRAVEX_Checklist2Service.GetFireHydrantPumpCriticalLogs(new Radzen.Query()
            {
                Filter = $@"i => i.EquipmentName.Contains(@0) || i.IdNumber.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        protected override async Task OnInitializedAsync()
        {
            fireHydrantPumpCriticalLogs = await LANRAVEX_Checklist2Service.GetFireHydrantPumpCriticalLogs(new Radzen.Query()
            {
                Filter = $@"i => i.EquipmentName.Contains(@0) || i.IdNumber.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        protected async Task ShowPending()
        {
            // The literal is written into the filter itself, so no FilterParameters are needed;
            // this view ignores the search text.
            fireHydrantPumpCriticalLogs = await LANRAVEX_Checklist2Service.GetFireHydrantPumpCriticalLogs(new Radzen.Query()
            {
                Filter = $@"i => i.ApprovalStatus == ""Pending""",
            });
            await grid0!.GoToPage(0);
        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // OpenAsync returns only when the dialog closes, so the reload runs afterwards whether
            // or not a record was added.
            await DialogService.OpenAsync<AddFireHydrantPumpCriticalLog>("Add FireHydrantPumpCriticalLog", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog> args)
        {
            // Only LogId is passed; the dialog loads the record itself, and the grid is not
            // reloaded here.
            await DialogService.OpenAsync<EditFireHydrantPumpCriticalLog>("Edit FireHydrantPumpCriticalLog", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog fireHydrantPumpCriticalLog)
        {
            try
            {
                // Confirm returns a nullable bool; comparing with true treats a dismissed dialog
                // as "no".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_Checklist2Service.DeleteFireHydrantPumpCriticalLog(logid:fireHydrantPumpCriticalLog.LogId);
                    // The grid reloads only when the service returns a result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, the delete or the reload ends up in this
                // message.
                NotificationService.Notify(new NotificationMessage{ Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete FireHydrantPumpCriticalLog" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Uses the currently loaded, possibly filtered or pending-only list, so the export
            // matches what was fetched.
            List<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog>? export = fireHydrantPumpCriticalLogs?.ToList();

            if (export == null || !export.Any())
                return;

            // Only "pdf" is handled; any other value does nothing.
            if (args?.Value == "pdf")
            {
                byte[] pdfData = LANRAVEX_Checklist2Service.ExportFireHydrantPumpCriticalLogsToPDF(export);
                // The bytes go to JavaScript as a base64 string for the browser download function.
                string base64 = Convert.ToBase64String(pdfData);

                // Trigger download in browser
                await JSRuntime.InvokeVoidAsync(
                    "downloadFileFromBase64",
                    "FireHydrantPumpReport.pdf",
                    base64
                );
            }
        }
    }
}
