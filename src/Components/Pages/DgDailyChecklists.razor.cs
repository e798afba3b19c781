/*
 * Builds a Radzen page listing DG daily checklist records in a sortable, filterable, paged grid,
 * with a free-text search, a Pending filter, add/edit dialogs, row delete and Excel export. Every
 * loader writes the same dgDailyChecklists field, which the grid renders and the export reads, so
 * export always reflects whatever search or Pending filter produced the current list. The grid
 * instance is captured into grid0 during rendering, so the handlers that page or reload it can
 * only work after the first render. The markup is written by hand in BuildRenderTree instead of a
 * .razor template, with two static helpers emitting the repeated column definitions.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.LANRAVEX_Checklist2;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using BriviTro;
using BriviTro.Services;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Marks the component as requiring authorization and maps it to the /dg-daily-checklists URL,
    /// so it is reached through routing rather than embedded as a child component.
    /// </summary>
    [Authorize]
    [Route("/dg-daily-checklists")]
    public class DgDailyChecklists : ComponentBase
    {
        /// <summary>
        /// The loaded rows, replaced wholesale by Search, OnInitializedAsync and ShowPending; it is
        /// both the grid's Data source and the input to ExportClick.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.DgDailyChecklist> dgDailyChecklists;

        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
        /// grid has rendered once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.DgDailyChecklist> grid0;
        /// <summary>
        /// The last search text; its empty default is what the first load passes into the same
        /// Contains filter that Search uses.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// The services below are supplied by dependency injection when the component is created,
        /// before OnInitializedAsync runs.
        /// </summary>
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
        /// Runs on every keystroke because it is bound to the text box's oninput event, so each
        /// character typed triggers a fresh query.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null input value into an empty string rather than leaving
            // search null.
            search = $"{args.Value}";

            // Paging back to the first page before the new rows arrive keeps the grid from showing
            // an out-of-range page when a narrower result has fewer pages than the current page
            // index.
            await grid0.GoToPage(0);
            // The filter is a Dynamic LINQ string in which @0 is bound to FilterParameters[0]; it
            // ORs Contains over the string columns only, so numeric, voltage and date columns are
            // never matched. For example, typing "Leak" keeps any row whose LeakageStatus, Remark
            // or any other listed field contains "Leak".
            dgDailyChecklists = await LANRAVEX_Checklist2Service.GetDgDailyChecklists(new Query { Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistType.Contains(@0) || i.DgId.Contains(@0) || i.EngineOilLevel.Contains(@0) || i.ControlPanelMode.Contains(@0) || i.PanelManualMode.Contains(@0) || i.LeakageStatus.Contains(@0) || i.BatteryChargerStatus.Contains(@0) || i.FilterCondition.Contains(@0) || i.CoolantLevel.Contains(@0) || i.EngineCondition.Contains(@0) || i.PanelAutoMode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Runs once before the first render, so it loads data without touching grid0, which does
        /// not exist yet.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // Uses the same filter as Search with the empty default text, so the first load goes
            // through the identical query path as a search.
            dgDailyChecklists = await LANRAVEX_Checklist2Service.GetDgDailyChecklists(new Query { Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistType.Contains(@0) || i.DgId.Contains(@0) || i.EngineOilLevel.Contains(@0) || i.ControlPanelMode.Contains(@0) || i.PanelManualMode.Contains(@0) || i.LeakageStatus.Contains(@0) || i.BatteryChargerStatus.Contains(@0) || i.FilterCondition.Contains(@0) || i.CoolantLevel.Contains(@0) || i.EngineCondition.Contains(@0) || i.PanelAutoMode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.WorkingCondition.Contains(@0) || i.Remark.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Replaces the list with records whose ApprovalStatus equals exactly "Pending" and ignores
        /// the current search text; typing in the search box afterwards discards this filter again.
        /// </summary>
        protected async System.Threading.Tasks.Task ShowPending()
        {
            // The doubled quotes inside the verbatim string produce a quoted string literal
            // "Pending" in the Dynamic LINQ expression.
            dgDailyChecklists = await LANRAVEX_Checklist2Service.GetDgDailyChecklists(new Query { Filter = $@"i => i.ApprovalStatus == ""Pending""" });
            // Here the page reset comes after the load, unlike Search, which resets before
            // loading.
            await grid0.GoToPage(0);
        }
        /// <summary>
        /// Opens the add dialog and waits for it to close before reloading the grid, so a newly
        /// saved record is picked up only after the dialog is dismissed.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddDgDailyChecklist>("Add DgDailyChecklist", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Triggered by a row double-click; the dialog receives only the row's LogId as its
        /// parameter, so the edit dialog identifies the record by that key.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.DgDailyChecklist> args)
        {
            await DialogService.OpenAsync<EditDgDailyChecklist>("Edit DgDailyChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// The row's record is captured by the delete button's lambda in the column template, so
        /// each button deletes its own row.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.DgDailyChecklist dgDailyChecklist)
        {
            try
            {
                // Nothing is deleted unless the user confirms; Confirm returns a nullable bool, so
                // both false and a dismissed dialog (null) fail the == true test.
                var confirmed = await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm");
                if (confirmed == true)
                {
                        var deleteResult = await LANRAVEX_Checklist2Service.DeleteDgDailyChecklist(dgDailyChecklist.LogId);

                        // The grid is reloaded only when the service returns a result object; a
                        // null result leaves the grid as it is.
                        if (deleteResult != null)
                        {
                       await grid0.Reload();
                        }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm dialog, the delete call or the reload is reduced
                // to this one generic error notification.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete DgDailyChecklist" });
            }
        }

        /// <summary>
        /// Handles the split button's Excel item; the clicked item's Value selects the format.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(RadzenSplitButtonItem args)
        {
            // Exports the whole loaded list, not just the visible page, and does not apply the
            // grid's own column filters or sorting.
            var data = dgDailyChecklists?.ToList();
            // With no rows loaded, or before the first load completes, the method returns without
            // exporting anything and without telling the user.
            if (data == null || !data.Any())
            {
                return;
            }

            // Only the "xlsx" value is handled; any other item value does nothing.
            if (args?.Value == "xlsx")
            {
                var excelData = await LANRAVEX_Checklist2Service.ExportDgDailyChecklistsToExcel(data);
                // Passes the file name, the OpenXML spreadsheet MIME type and the generated bytes
                // to a JavaScript function named downloadFile, which must be defined on the page
                // for the download to happen.
                await JSRuntime.InvokeVoidAsync("downloadFile", "DgDailyChecklists.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excelData);
            }
        }

        /// <summary>
        /// The constant integers passed to each builder call are sequence numbers that let Blazor's
        /// diff match frames across renders, so they must stay fixed literals and not be computed
        /// at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab title, separately from the visible H1 heading below.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DgDailyChecklists")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    // The header splits into two columns, each full width on small screens (12)
                    // and half width from the medium breakpoint up (6).
                    headerRow.AddAttribute(9, "Size", (int?)12);
                    headerRow.AddAttribute(10, "SizeMD", (int?)6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "DG Daily Checklists");
                        titleColumn.AddAttribute(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(15, "TagName", TagName.H1);
                        titleColumn.AddAttribute(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddAttribute(18, "Size", (int?)12);
                    headerRow.AddAttribute(19, "SizeMD", (int?)6);
                    headerRow.AddAttribute(20, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(21);
                        buttonColumn.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddAttribute(23, "AlignItems", AlignItems.Center);
                        buttonColumn.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddAttribute(25, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddAttribute(28, "Icon", "get_app");
                            buttons.AddAttribute(29, "Text", "Export");
                            // Clicking the split button's main part and choosing the Excel item
                            // both call ExportClick; for the main part the item argument is
                            // presumably null, so the null-safe check in ExportClick makes that
                            // click do nothing.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddAttribute(35, "Text", "Excel");
                                items.AddAttribute(36, "Value", "xlsx");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(37);
                            buttons.AddAttribute(38, "Icon", "work_history");
                            buttons.AddAttribute(39, "Text", "Pending");
                            buttons.AddAttribute(40, "Variant", Variant.Flat);
                            buttons.AddAttribute(41, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(42);
                            buttons.AddAttribute(43, "Icon", "add_circle_outline");
                            buttons.AddAttribute(44, "Text", "Add");
                            buttons.AddAttribute(45, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(46, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(47);
                stack.AddAttribute(48, "Placeholder", "Search ...");
                stack.AddAttribute(49, "Style", "display: block; width: 100%; border-radius: 20px");
                // Binds oninput rather than a change event, so searching happens while typing
                // instead of on blur.
                stack.AddAttribute(50, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(51, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(52);
                stack.AddAttribute(53, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(54);
                    gridRow.AddAttribute(55, "SizeMD", (int?)12);
                    gridRow.AddAttribute(56, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<DgDailyChecklist>>(57);
                        gridColumn.AddAttribute(58, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(59, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(60, "AllowFiltering", true);
                        gridColumn.AddAttribute(61, "AllowPaging", true);
                        gridColumn.AddAttribute(62, "AllowSorting", true);
                        gridColumn.AddAttribute(63, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(64, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // The grid binds to the field's value at render time, so each loader's
                        // assignment appears only after the component re-renders, which Blazor
                        // does automatically when an event handler's task completes.
                        gridColumn.AddAttribute(65, "Data", dgDailyChecklists);
                        // Double-clicking a row opens the edit dialog, which is how records are
                        // reached for editing.
                        gridColumn.AddAttribute(66, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<DgDailyChecklist>>(this, EditRow));
                        gridColumn.AddAttribute(67, "Columns", (RenderFragment)(columns =>
                        {
                            // Columns given false are defined but hidden by default; they still
                            // exist for the grid's column logic but are not displayed.
                            AddColumn(columns, "LogId", "Log Id", false);
                            AddColumn(columns, "ChecklistNumber", "Checklist Number", false);
                            AddColumn(columns, "ChecklistType", "Checklist Type");
                            AddColumn(columns, "ChecklistDate", "Checklist Date", false);
                            AddColumn(columns, "DgId", "DG Id");
                            // The two battery voltage columns use a template that colors the value
                            // instead of plain property binding.
                            AddBatteryVoltageColumn(columns, "BatteryVtgB1", "Battery Vtg B1", item => item.BatteryVtgB1);
                            AddBatteryVoltageColumn(columns, "BatteryVtgB2", "Battery Vtg B2", item => item.BatteryVtgB2);
                            AddColumn(columns, "EngineOilLevel", "Engine Oil Level");
                            AddColumn(columns, "DieselLevelLiters", "Diesel Level Liters");
                            AddColumn(columns, "ControlPanelMode", "Control Panel Mode");
                            AddColumn(columns, "PanelManualMode", "Panel Manual Mode");
                            AddColumn(columns, "LeakageStatus", "Leakage Status");
                            AddColumn(columns, "BatteryChargerStatus", "Battery Charger Status");
                            AddColumn(columns, "FilterCondition", "Filter Condition");
                            AddColumn(columns, "CoolantLevel", "Coolant Level");
                            AddColumn(columns, "EngineCondition", "Engine Condition");
                            AddColumn(columns, "PanelAutoMode", "Panel Auto Mode");
                            AddColumn(columns, "EquipmentName", "Equipment Name", false);
                            AddColumn(columns, "EquipmentId", "Equipment Id", false);
                            AddColumn(columns, "Capacity", "Capacity");
                            AddColumn(columns, "FrequencyInterval", "Frequency Interval", false);
                            AddColumn(columns, "WorkingCondition", "Working Condition");
                            AddColumn(columns, "Remark", "Remark");
                            AddColumn(columns, "ApprovalStatus", "Approval Status");
                            AddColumn(columns, "DoneBy", "Done By");
                            AddColumn(columns, "DoneDatetime", "Done Datetime");
                            AddColumn(columns, "ReviewedBy", "Reviewed By");
                            AddColumn(columns, "ReviewedDatetime", "Reviewed Datetime");

                            // An extra unbound column holds the per-row delete button and has
                            // filtering and sorting turned off, because it has no property to
                            // filter or sort on.
                            columns.OpenComponent<RadzenDataGridColumn<DgDailyChecklist>>(68);
                            columns.AddAttribute(69, "Filterable", false);
                            columns.AddAttribute(70, "Sortable", false);
                            columns.AddAttribute(71, "Width", "70px");
                            columns.AddAttribute(72, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(73, "Template", (RenderFragment<DgDailyChecklist>)(dgDailyChecklist => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(74);
                                cell.AddAttribute(75, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(76, "Icon", "delete");
                                cell.AddAttribute(77, "Size", ButtonSize.Medium);
                                cell.AddAttribute(78, "Shade", Shade.Lighter);
                                cell.AddAttribute(79, "Variant", Variant.Flat);
                                cell.AddAttribute(80, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => GridDeleteButtonClick(args, dgDailyChecklist)));
                                // Stops the button's click from bubbling to the row, so deleting
                                // does not also fire the row's own click handlers.
                                cell.AddEventStopPropagationAttribute(81, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the grid instance into grid0 each time it renders, which is what
                        // Search, ShowPending, AddButtonClick and delete rely on for paging and
                        // reloading.
                        gridColumn.AddComponentReferenceCapture(82, value => grid0 = (RadzenDataGrid<DgDailyChecklist>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one bound column; its sequence numbers restart at 0 on every call because the call
        /// sites repeat the same frame shape, the same way loop bodies do.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string property, string title, bool visible = true)
        {
            builder.OpenComponent<RadzenDataGridColumn<DgDailyChecklist>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            builder.AddAttribute(3, "Visible", visible);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a bound column whose cell shows the value from the voltage delegate in green when
        /// it lies within 12 to 14 inclusive and in red otherwise; the property name still drives
        /// sorting and filtering.
        /// </summary>
        private static void AddBatteryVoltageColumn(RenderTreeBuilder builder, string property, string title, Func<DgDailyChecklist, decimal?> voltage)
        {
            builder.OpenComponent<RadzenDataGridColumn<DgDailyChecklist>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            builder.AddAttribute(3, "Template", (RenderFragment<DgDailyChecklist>)(data => cell =>
            {
                var value = voltage(data);
                cell.OpenElement(4, "span");
                // Lifted decimal? comparisons are false for null, so a missing reading shows as
                // red: 13.2 gives green, while 11.9, 14.1 and null all give red.
                cell.AddAttribute(5, "style", "color:" + (value >= 12 && value <= 14 ? "green" : "red"));
                cell.AddContent(6, value);
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
