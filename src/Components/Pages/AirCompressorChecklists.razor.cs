/*
 * Shows a searchable, pageable grid of air compressor checklist records, with export, a
 * pending-only view, add, edit and delete. Records are fetched from LANRAVEX_Checklist2Service
 * into airCompressorChecklists, which BuildGrid binds as the grid's Data. Search, ShowPending and
 * OnInitializedAsync each replace that list with a new query result. Add, edit and delete open
 * dialogs through DialogService or call the service, then reload the grid. The markup is built by
 * hand in BuildRenderTree and its helpers, and the grid instance is captured into grid0 so
 * handlers can page and reload it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.JSInterop;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this page at /air-compressor-checklists.
    /// </summary>
    [Authorize]
    [Route("/air-compressor-checklists")]
    public class AirCompressorChecklists : ComponentBase
    {
        /// <summary>
        /// Holds the current query result. Every fetch replaces it, and the grid and the Excel
        /// export both read it.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist> airCompressorChecklists;

        /// <summary>
        /// Set by the reference capture in BuildGrid, so it is null until the grid has rendered
        /// once. Search and ShowPending dereference it.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist> grid0;

        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        protected DialogService DialogService { get; set; } = default!;

        [Inject]
        protected TooltipService TooltipService { get; set; } = default!;

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; } = default!;

        [Inject]
        protected NotificationService NotificationService { get; set; } = default!;

        [Inject]
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; } = default!;
        [Inject]
        protected SecurityService Security { get; set; } = default!;

        /// <summary>
        /// The last search term. It starts empty, and OnInitializedAsync passes it as the filter
        /// parameter on first load.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on every keystroke, because BuildPageContent wires it to oninput rather than
        /// onchange.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string, so the filter
            // parameter is never null.
            search = $"{args.Value}";

            // Moves the grid to its first page before new data arrives, so a narrower result isn't
            // shown from a page past its end.
            await grid0.GoToPage(0);

            // Dynamic filter string in which @0 is bound to search from FilterParameters. A row
            // matches if any listed string column contains the term. Columns left out, such as
            // LogId, ChecklistDate and PressurePsi, are not searched.
            airCompressorChecklists = await LANRAVEX_Checklist2Service.GetAirCompressorChecklists(new Query {
                Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistType.Contains(@0) || i.CompressorId.Contains(@0) || i.MainSupply.Contains(@0) || i.CoolantPumpCondition.Contains(@0) || i.CondenserFanCondition.Contains(@0) || i.CompressorMotorCondition.Contains(@0) || i.OilLeakage.Contains(@0) || i.CoolantLeakage.Contains(@0) || i.AirLeakage.Contains(@0) || i.DrainWaterSystem.Contains(@0) || i.AutoDrainTest.Contains(@0) || i.DrainUTrap.Contains(@0) || i.RunningHours.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.AprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }

        protected override async Task OnInitializedAsync()
        {
            // Uses the same filter as Search, with search still at its initial empty string.
            airCompressorChecklists = await LANRAVEX_Checklist2Service.GetAirCompressorChecklists(new Query {
                Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistType.Contains(@0) || i.CompressorId.Contains(@0) || i.MainSupply.Contains(@0) || i.CoolantPumpCondition.Contains(@0) || i.CondenserFanCondition.Contains(@0) || i.CompressorMotorCondition.Contains(@0) || i.OilLeakage.Contains(@0) || i.CoolantLeakage.Contains(@0) || i.AirLeakage.Contains(@0) || i.DrainWaterSystem.Contains(@0) || i.AutoDrainTest.Contains(@0) || i.DrainUTrap.Contains(@0) || i.RunningHours.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.AprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search }});
        }

        /// <summary>
        /// Replaces the list with records whose AprovalStatus equals "Pending" exactly. The search
        /// box text is ignored and isn't cleared.
        /// </summary>
        protected async Task ShowPending()
        {
            // The list is fetched before paging resets here, the reverse of the order in Search.
            airCompressorChecklists = await LANRAVEX_Checklist2Service.GetAirCompressorChecklists(new Query { Filter = $"i => i.AprovalStatus == \"Pending\"" });
            await grid0.GoToPage(0);
        }

        /// <summary>
        /// Opens the add dialog without parameters and, once it closes, reloads the grid. The
        /// reload uses whatever airCompressorChecklists holds; it doesn't call the service again.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddAirCompressorChecklist>("Add AirCompressorChecklist", null, new DialogOptions { Resizable = false, Draggable = false});
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist> args)
        {
            // Passes the double-clicked row's LogId as the dialog's LogId parameter. This handler
            // reloads nothing after the dialog closes.
            await DialogService.OpenAsync<EditAirCompressorChecklist>("Edit AirCompressorChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false , Draggable = false });
        }

        /// <summary>
        /// Each row's delete button calls this with its own record, captured in BuildColumns.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist airCompressorChecklist)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing to true treats both "no" and a
                // dismissed dialog as a cancel.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_Checklist2Service.DeleteAirCompressorChecklist(airCompressorChecklist.LogId);
                    // The grid reloads only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm dialog or the delete call ends here. It becomes
                // one generic error notification and isn't rethrown.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete AirCompressorChecklist"
                });
            }
        }

        /// <summary>
        /// Called by the Export split button with the chosen item, whose Value is "xlsx" for the
        /// only item built in BuildToolbar.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Materialises the current list once, so the emptiness check and the export work on
            // the same rows.
            var airCompressorChecklistList = airCompressorChecklists?.ToList();

            // With no data loaded, or a filter that matched nothing, the click does nothing and
            // shows no message.
            if (airCompressorChecklistList == null || !airCompressorChecklistList.Any())
            {
                return;
            }

            // Any other item value, or a null item, falls through without exporting.
            if (args?.Value == "xlsx")
            {
                var fileBytes = await LANRAVEX_Checklist2Service.ExportAirCompressorChecklistsToExcel(airCompressorChecklistList);
                // Hands the workbook bytes to a page-level JavaScript function named downloadFile,
                // with the file name and the standard .xlsx MIME type.
                await JSRuntime.InvokeVoidAsync("downloadFile", "AirCompressorChecklists.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileBytes);
            }
        }

        /// <summary>
        /// Builds the page by hand instead of from Razor markup: a page title plus a vertical stack
        /// whose content comes from BuildPageContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "AirCompressorChecklists")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            // Method-group RenderFragments like this one defer building the child content until
            // the parent component renders it.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildPageContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out three parts inside the stack: the header row, the full-width search box, and a
        /// row holding the grid in a 12-wide column.
        /// </summary>
        private void BuildPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildHeaderRow);
            builder.CloseComponent();

            builder.OpenComponent<RadzenTextBox>(3);
            builder.AddComponentParameter(4, "Placeholder", "Search ...");
            builder.AddComponentParameter(5, "Style", "display: block; width: 100%; border-radius: 20px");
            // Binding Search to oninput means each keystroke triggers a service query.
            builder.AddComponentParameter(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            builder.AddComponentParameter(7, "aria-label", "Search by all string columns");
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<RadzenColumn>(10);
                rowBuilder.AddComponentParameter(11, "SizeMD", (int?)12);
                rowBuilder.AddAttribute(12, "ChildContent", (RenderFragment)BuildGrid);
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Splits the header into two columns that stack at full width on small screens and sit at
        /// half width from the MD breakpoint up. The title goes left and the right-aligned toolbar
        /// goes right.
        /// </summary>
        private void BuildHeaderRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", (int?)12);
            builder.AddComponentParameter(2, "SizeMD", (int?)6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenText>(4);
                columnBuilder.AddComponentParameter(5, "Text", "Air Compressor Checklists");
                columnBuilder.AddComponentParameter(6, "TextStyle", TextStyle.H5);
                columnBuilder.AddComponentParameter(7, "TagName", TagName.H1);
                columnBuilder.AddComponentParameter(8, "Style", "margin: 0");
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(9);
            builder.AddComponentParameter(10, "Size", (int?)12);
            builder.AddComponentParameter(11, "SizeMD", (int?)6);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenStack>(13);
                columnBuilder.AddComponentParameter(14, "Orientation", Orientation.Horizontal);
                columnBuilder.AddComponentParameter(15, "AlignItems", AlignItems.Center);
                columnBuilder.AddComponentParameter(16, "JustifyContent", JustifyContent.End);
                columnBuilder.AddComponentParameter(17, "Gap", "0.5rem");
                // The horizontal stack's children come from BuildToolbar, so the export, pending
                // and add buttons sit in one row with a 0.5rem gap.
                columnBuilder.AddAttribute(18, "ChildContent", (RenderFragment)BuildToolbar);
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the toolbar in its render order: the export split button, then Pending, then Add.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenSplitButton>(0);
            builder.AddComponentParameter(1, "Icon", "get_app");
            builder.AddComponentParameter(2, "Text", "Export");
            // Clicking the split button's main area or its Excel item both route to ExportClick.
            // Only the item carries the "xlsx" value.
            builder.AddComponentParameter(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
            builder.AddComponentParameter(4, "Variant", Variant.Flat);
            builder.AddComponentParameter(5, "Shade", Shade.Lighter);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<RadzenSplitButtonItem>(7);
                itemBuilder.AddComponentParameter(8, "Text", "Excel");
                itemBuilder.AddComponentParameter(9, "Value", "xlsx");
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(10);
            builder.AddComponentParameter(11, "Icon", "work_history");
            builder.AddComponentParameter(12, "Text", "Pending");
            builder.AddComponentParameter(13, "Variant", Variant.Flat);
            // The MouseEventArgs callback wraps the parameterless ShowPending.
            builder.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(15);
            builder.AddComponentParameter(16, "Icon", "add_circle_outline");
            builder.AddComponentParameter(17, "Text", "Add");
            builder.AddComponentParameter(18, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
            builder.AddComponentParameter(19, "Variant", Variant.Flat);
            builder.CloseComponent();
        }

        /// <summary>
        /// Configures the grid with filtering, sorting and paging, page sizes 5 to 30 and 200px
        /// columns. A double-clicked row opens the edit dialog.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>>(0);
            builder.AddComponentParameter(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddComponentParameter(2, "ColumnWidth", "200px");
            builder.AddComponentParameter(3, "AllowFiltering", true);
            builder.AddComponentParameter(4, "AllowPaging", true);
            builder.AddComponentParameter(5, "AllowSorting", true);
            builder.AddComponentParameter(6, "ShowPagingSummary", true);
            builder.AddComponentParameter(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Passes the field's current value on each render, so reassigning
            // airCompressorChecklists takes effect on the next render.
            builder.AddComponentParameter(8, "Data", airCompressorChecklists);
            builder.AddComponentParameter(9, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>>(this, EditRow));
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildColumns);
            // Stores the rendered grid instance in grid0. The handlers need it to call GoToPage
            // and Reload.
            builder.AddComponentReferenceCapture(11, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one data column per model property in display order, where the third argument false
        /// hides a column at first. Then it appends an unbound, non-sortable, non-filterable column
        /// with a delete button per row.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, "LogId", "Log Id", false);
            AddColumn(builder, "ChecklistNumber", "Checklist Number", false);
            AddColumn(builder, "ChecklistType", "Checklist Type");
            AddColumn(builder, "ChecklistDate", "Checklist Date", false);
            AddColumn(builder, "CompressorId", "Compressor Id");
            AddColumn(builder, "MainSupply", "Main Supply");
            AddColumn(builder, "PressurePsi", "Pressure Psi");
            AddColumn(builder, "CoolantPumpCondition", "Coolant Pump Condition");
            AddColumn(builder, "CondenserFanCondition", "Condenser Fan Condition");
            AddColumn(builder, "CompressorMotorCondition", "Compressor Motor Condition");
            AddColumn(builder, "OilLeakage", "Oil Leakage");
            AddColumn(builder, "CoolantLeakage", "Coolant Leakage");
            AddColumn(builder, "AirLeakage", "Air Leakage");
            AddColumn(builder, "DrainWaterSystem", "Drain Water System");
            AddColumn(builder, "AutoDrainTest", "Auto Drain Test", false);
            AddColumn(builder, "DrainUTrap", "DrainU Trap", false);
            AddColumn(builder, "AirDryerSetTemp", "Dew points  Temp");
            AddColumn(builder, "RunningHours", "Running Hours");
            AddColumn(builder, "EquipmentName", "Equipment Name", false);
            AddColumn(builder, "EquipmentId", "Equipment Id", false);
            AddColumn(builder, "FrequencyInterval", "Frequency Interval", false);
            AddColumn(builder, "WorkingCondition", "Working Condition", false);
            AddColumn(builder, "PressureRange", "Pressure Range", false);
            AddColumn(builder, "AirDryerCurrentTemp", "Air Dryer Current Temp");
            AddColumn(builder, "Remark", "Remark");
            AddColumn(builder, "AprovalStatus", "Aproval Status");
            AddColumn(builder, "DoneBy", "Done By");
            AddColumn(builder, "DoneDatetime", "Done Datetime");
            AddColumn(builder, "ReviewedBy", "Reviewed By");
            AddColumn(builder, "ReviewedDatetime", "Reviewed Datetime");

            builder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>>(10);
            builder.AddComponentParameter(11, "Filterable", false);
            builder.AddComponentParameter(12, "Sortable", false);
            builder.AddComponentParameter(13, "Width", "70px");
            builder.AddComponentParameter(14, "TextAlign", TextAlign.Center);
            // The template runs once per row. The row's record is captured in the closure, so each
            // button deletes its own record.
            builder.AddAttribute(15, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>)(airCompressorChecklist => buttonBuilder =>
            {
                buttonBuilder.OpenComponent<RadzenButton>(16);
                buttonBuilder.AddComponentParameter(17, "ButtonStyle", ButtonStyle.Danger);
                buttonBuilder.AddComponentParameter(18, "Icon", "delete");
                buttonBuilder.AddComponentParameter(19, "Size", ButtonSize.Medium);
                buttonBuilder.AddComponentParameter(20, "Shade", Shade.Lighter);
                buttonBuilder.AddComponentParameter(21, "Variant", Variant.Flat);
                buttonBuilder.AddComponentParameter(22, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, airCompressorChecklist)));
                // Stops the click from bubbling up to the row, so pressing delete doesn't also act
                // as a click on the row.
                buttonBuilder.AddEventStopPropagationAttribute(23, "onclick", true);
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds a grid column to a property by its name string. A name that doesn't match a
        /// property of AirCompressorChecklist is not caught here.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string property, string title, bool visible = true)
        {
            builder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>>(0);
            builder.AddComponentParameter(1, "Property", property);
            builder.AddComponentParameter(2, "Title", title);
            // Visible is set only when false. Visible columns leave the parameter unset and keep
            // the grid's default.
            if (!visible)
            {
                builder.AddComponentParameter(3, "Visible", false);
            }
            builder.CloseComponent();
        }
    }
}
