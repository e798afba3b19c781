/*
 * Backs a Razor page that lists fire hydrant system checklist records in a Radzen data grid,
 * loaded through LANRAVEX_Checklist2Service. Search and OnInitializedAsync both load rows with the
 * same text filter across fifteen string fields. ShowPending instead loads only records whose
 * ApprovalStatus equals "Pending". The fireHydrantSystemChecklists field is the shared state: each
 * loader overwrites it, and ExportClick turns whatever it currently holds into a downloadable PDF.
 * Add, edit and delete go through DialogService, and add and a successful delete reload grid0
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using BriviTro;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;
using BriviTro.Models;

namespace BriviTro.Components.Pages
{
    public partial class FireHydrantSystemChecklists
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
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Rows bound to grid0; every loader replaces it wholesale, so export reflects the most
        /// recent search or pending filter.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist> fireHydrantSystemChecklists;

        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist> grid0;

        protected string search = "";

        protected async System.Threading.Tasks.Task Search(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            // String interpolation yields a string even when args.Value is null, so the filter
            // parameter is never null.
            search = $"{args.Value}";

            // Moves the grid back to the first page so that a smaller result set does not leave it
            // on a page past the end.
            await grid0.GoToPage(0);

            // Dynamic LINQ filter: @0 is bound from FilterParameters rather than spliced into the
            // expression text, and a row matches if any one of the fifteen fields contains the
            // search text.
            fireHydrantSystemChecklists = await LANRAVEX_Checklist2Service.GetFireHydrantSystemChecklists(new Query() { Filter = $@"i => i.FireHydrantId.Contains(@0) || i.BatteryCondition.Contains(@0) || i.EngineOilLevel.Contains(@0) || i.DieselLevel.Contains(@0) || i.ControlPanelMode.Contains(@0) || i.PanelManualMode.Contains(@0) || i.LeakageStatus.Contains(@0) || i.EngineCondition.Contains(@0) || i.WaterSumpLevel.Contains(@0) || i.CoolantLevel.Contains(@0) || i.PanelAutoMode.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // Same filter as Search, run with whatever search holds when the page first
            // initializes.
            fireHydrantSystemChecklists = await LANRAVEX_Checklist2Service.GetFireHydrantSystemChecklists(new Query() { Filter = $@"i => i.FireHydrantId.Contains(@0) || i.BatteryCondition.Contains(@0) || i.EngineOilLevel.Contains(@0) || i.DieselLevel.Contains(@0) || i.ControlPanelMode.Contains(@0) || i.PanelManualMode.Contains(@0) || i.LeakageStatus.Contains(@0) || i.EngineCondition.Contains(@0) || i.WaterSumpLevel.Contains(@0) || i.CoolantLevel.Contains(@0) || i.PanelAutoMode.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected async System.Threading.Tasks.Task ShowPending()
        {
            // Ignores the search text entirely; a later Search call switches back to the text
            // filter.
            fireHydrantSystemChecklists = await LANRAVEX_Checklist2Service
            .GetFireHydrantSystemChecklists(new Query{
                Filter = $@"i => i.ApprovalStatus == ""Pending"""
            });
            // Here the page reset happens after loading, unlike Search, which resets first.
            await grid0.GoToPage(0);
        }
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            // Awaiting the dialog means the reload runs only after the user closes it.
            await DialogService.OpenAsync<AddFireHydrantSystemChecklist>("Add FireHydrantSystemChecklist", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist> args)
        {
            // The edit dialog receives only the record key, LogId, as its parameter.
            await DialogService.OpenAsync<EditFireHydrantSystemChecklist>("Edit FireHydrantSystemChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist fireHydrantSystemChecklist)
        {
            try
            {
                // Comparing to true lets only an explicit confirmation proceed, since Confirm
                // returns a nullable result.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_Checklist2Service.DeleteFireHydrantSystemChecklist(fireHydrantSystemChecklist.LogId);
                    // The grid is reloaded only when the service returns a non-null result.
                    if (deleteResult != null)
                    await grid0.Reload();
                    
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, the delete or the reload ends up as this single
                // error notification.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = "Unable to delete FireHydrantSystemChecklist" });
            }
        }

        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // Exports the whole loaded list, not just the visible grid page.
            var productsToExport = fireHydrantSystemChecklists?.ToList();
            if (productsToExport == null || !productsToExport.Any())
            {
                return;
            }
            // Only the "pdf" item is handled; any other value does nothing.
            if (args?.Value == "pdf")
            {
                var pdfBytes = LANRAVEX_Checklist2Service.ExportFireHydrantSystemChecklistsToPDF(productsToExport);
                var fileName = "FireHydrantSystemReport.pdf";
                // The bytes are base64-encoded so they can pass through JS interop as a string to
                // the page's downloadFileFromBase64 function.
                var base64 = Convert.ToBase64String(pdfBytes);
                await JSRuntime.InvokeVoidAsync($"downloadFileFromBase64", fileName, base64);
            }
        }
    }
}
