/*
 * Shows diesel tank monitoring records in a searchable, pageable Radzen grid, loaded through
 * LANRAVEX_ChecklistService into the shared dieselTankMonitorings field. The search box, the
 * Pending button and the initial load each replace that field with a new query result, and the
 * grid renders whatever it holds. The add, edit and delete actions go through Radzen dialogs, and
 * the delete path reloads the grid afterwards. The markup is built by hand in BuildRenderTree, and
 * the grid captures itself into grid0 there. Handlers that call grid0 therefore depend on the
 * first render having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

using BriviTro.Models;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this page; the route attribute registers it directly since
    /// the class has no .razor markup.
    /// </summary>
    [Authorize]
    [Route("/diesel-tank-monitorings")]
    public class DieselTankMonitorings : ComponentBase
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
        public BriviTro.LANRAVEX_ChecklistService LANRAVEX_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Current result set bound to the grid's Data; every query method overwrites it wholesale
        /// rather than merging.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring> dieselTankMonitorings;

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree, so it is null until the
        /// grid has rendered once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring> grid0;
        protected string search = "";

        /// <summary>
        /// Runs on every input event of the search box, so each keystroke issues a fresh service
        /// query.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null Value into an empty string instead of passing null as the
            // filter parameter.
            search = $"{args.Value}";

            // Resets paging before the data changes, so a narrower result is not shown from a page
            // number that no longer exists.
            await grid0.GoToPage(0);

            // Dynamic LINQ filter string: @0 refers to FilterParameters[0], so the typed text is
            // passed as a parameter and matched with Contains against each listed string property
            // (a row matches if any one of them contains it).
            dieselTankMonitorings = await LANRAVEX_ChecklistService.GetDieselTankMonitorings(new Query() {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.TankId.Contains(@0) || i.TimeSlot.Contains(@0) || i.TankLevelWithinLimit.Contains(@0) || i.LeaksIdentified.Contains(@0) || i.AbnormalityIdentified.Contains(@0) || i.Remark.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search }
                });
        }
        /// <summary>
        /// Runs before the first render, so it sets the data directly and does not touch grid0.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            dieselTankMonitorings = await LANRAVEX_ChecklistService.GetDieselTankMonitorings(new Query() {
                            Filter = $@"i => i.ChecklistId.Contains(@0) || i.TankId.Contains(@0) || i.TimeSlot.Contains(@0) || i.TankLevelWithinLimit.Contains(@0) || i.LeaksIdentified.Contains(@0) || i.AbnormalityIdentified.Contains(@0) || i.Remark.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search }
                        });
        }
        /// <summary>
        /// OpenAsync completes only when the dialog closes, so the reload happens after the add
        /// form is finished or dismissed.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddDieselTankMonitoring>("Add DieselTankMonitoring", null, new DialogOptions { Resizable = false, Draggable = false });
            // Re-renders the grid from its current Data; dieselTankMonitorings itself is not
            // re-queried here.
            await grid0.Reload();
        }

        /// <summary>
        /// Triggered by a row double-click; the dialog receives the clicked record's Id as its "Id"
        /// parameter.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring> args)
        {
            await DialogService.OpenAsync<EditDieselTankMonitoring>("Edit DieselTankMonitoring", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// Replaces the grid data with rows whose Remark equals exactly "Pending", shown in the
        /// grid as the Status column; the current search text is not applied, and the next
        /// keystroke in the search box replaces this result.
        /// </summary>
        protected async System.Threading.Tasks.Task ShowPending()
        {
            dieselTankMonitorings = await LANRAVEX_ChecklistService.GetDieselTankMonitorings(new Query()
            {
                Filter = $@"i => i.Remark == ""Pending""",
            });
            // Paging is reset after the new data is assigned, unlike Search, which resets before
            // querying.
            await grid0.GoToPage(0);
        }

        /// <summary>
        /// The row's record arrives through the closure built in the delete column template, not
        /// from the grid selection.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring dieselTankMonitoring)
        {
            try
            {
                // Confirm yields a nullable bool; comparing to true treats a dismissed dialog
                // (null) the same as a No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    // The grid refreshes only when the service returns a non-null result.
                    var deleteResult = await LANRAVEX_ChecklistService.DeleteDieselTankMonitoring(dieselTankMonitoring.Id);
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception) 
            {
                // Any exception from the confirmation, the delete call or the reload ends here and
                // is reported as a single generic error toast.
                NotificationService.Notify(new NotificationMessage {Severity = NotificationSeverity.Error,Summary = $"Error",Detail = $"Unable to delete DieselTankMonitoring" });
            }
        }
        /// <summary>
        /// Exports exactly the rows currently held in dieselTankMonitorings, so a search or Pending
        /// filter carries over into the PDF.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(RadzenSplitButtonItem args)
        {
            // ToList materialises the sequence once, so the empty check and the export see the
            // same items.
            var data = dieselTankMonitorings?.ToList();

            // A null or empty set exits silently with no file and no notification.
            if (data == null || !data.Any()) return;

            // Only the "pdf" split-button item is handled; clicking the main button part or any
            // other value does nothing.
            if (args?.Value == "pdf")
            {
                // Despite its name, the result is passed to Convert.ToBase64String, so it is a
                // byte array that gets encoded on the next lines.
                var base64 = LANRAVEX_ChecklistService.ExportDieselTankMonitoringsToPDF(data);
                var fileName = "DieselTankMonitoringReport.pdf";
                // Hands the file name and Base64 text to the JavaScript function
                // downloadFileFromBase64, which must be defined on the host page.
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", fileName, Convert.ToBase64String(base64));
            }

        }

        /// <summary>
        /// Sequence numbers are hard-coded and strictly increasing so Blazor's diff can match
        /// frames between renders; inserting a frame means renumbering the ones after it or
        /// wrapping it in a region as AddColumn does.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DieselTankMonitorings")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    headerRow.AddAttribute(9, "Size", 12);
                    headerRow.AddAttribute(10, "SizeMD", 6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "Diesel Tank Monitorings");
                        titleColumn.AddAttribute(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(15, "TagName", TagName.H1);
                        titleColumn.AddAttribute(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddAttribute(18, "Size", 12);
                    headerRow.AddAttribute(19, "SizeMD", 6);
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
                            // Binds the split button to ExportClick, which receives the chosen
                            // RadzenSplitButtonItem, or null for the main part.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddAttribute(35, "Text", "PDF");
                                items.AddAttribute(36, "Value", "pdf");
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
                // Binds to oninput rather than onchange, so Search runs while typing instead of on
                // blur.
                stack.AddAttribute(50, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(51, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(52);
                stack.AddAttribute(53, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(54);
                    gridRow.AddAttribute(55, "SizeMD", 12);
                    gridRow.AddAttribute(56, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>>(57);
                        gridColumn.AddAttribute(58, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(59, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(60, "AllowFiltering", true);
                        gridColumn.AddAttribute(61, "AllowPaging", true);
                        gridColumn.AddAttribute(62, "AllowSorting", true);
                        gridColumn.AddAttribute(63, "ShowPagingSummary", true);
                        // Paging, sorting and column filtering all run on the in-memory collection
                        // already loaded into Data.
                        gridColumn.AddAttribute(64, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Reads the field at render time, so any handler that reassigns
                        // dieselTankMonitorings is reflected on the next render.
                        gridColumn.AddAttribute(65, "Data", dieselTankMonitorings);
                        gridColumn.AddAttribute(66, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>>(this, EditRow));
                        gridColumn.AddAttribute(67, "Columns", (RenderFragment)(columns =>
                        {
                            // Id and ChecklistId stay in the column set but are hidden; the fifth
                            // argument false adds Visible=false.
                            AddColumn(columns, 68, "Id", "Id", false);
                            AddColumn(columns, 69, "ChecklistId", "Checklist Id", false);
                            AddColumn(columns, 70, "TankId", "Tank Id", true);
                            AddColumn(columns, 71, "TankCapacity", "Tank Capacity", true);
                            // This column shows the AbnormalityIdentified property under the
                            // header "DG Capacity".
                            AddColumn(columns, 72, "AbnormalityIdentified", "DG Capacity", true);
                            AddColumn(columns, 73, "LogDate", "Log Date", false);
                            AddColumn(columns, 74, "TimeSlot", "Time Slot", false);
                            AddColumn(columns, 75, "LogTime", "Log Time", false);

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>>(76);
                            columns.AddAttribute(77, "Title", "Tank Level");
                            // Template column with no Property, so it cannot be sorted or filtered
                            // by value like the AddColumn columns.
                            columns.AddAttribute(78, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>)(data => cell =>
                            {
                                cell.OpenElement(79, "span");
                                // Red below 450 and black otherwise: 449.9 renders red, while 450
                                // and 500 render black; the decimal literal keeps the comparison
                                // in decimal.
                                cell.AddAttribute(80, "style", "color:" + (data.TankLevel < 450m ? "red" : "black"));
                                cell.AddContent(81, data.TankLevel);
                                cell.CloseElement();
                            }));
                            columns.CloseComponent();

                            AddColumn(columns, 82, "TankLevelWithinLimit", "Tank Level Within Limit", true);
                            AddColumn(columns, 83, "LeaksIdentified", "Leaks Identified", true);
                            // Displays Remark under the header "Status"; this is the field
                            // ShowPending compares with "Pending".
                            AddColumn(columns, 84, "Remark", "Status", true);
                            AddColumn(columns, 85, "DoneBy", "Done By", true);
                            AddColumn(columns, 86, "DoneDateTime", "Done Date Time", true);
                            AddColumn(columns, 87, "ReviewedBy", "Reviewed By", true);
                            AddColumn(columns, 88, "ReviewedDateTime", "Reviewed Date Time", true);

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>>(89);
                            columns.AddAttribute(90, "Filterable", false);
                            columns.AddAttribute(91, "Sortable", false);
                            columns.AddAttribute(92, "Width", "70px");
                            columns.AddAttribute(93, "TextAlign", TextAlign.Center);
                            // Each row's template lambda captures that row's record, so the delete
                            // click acts on the row the button sits in.
                            columns.AddAttribute(94, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>)(dieselTankMonitoring => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(95);
                                cell.AddAttribute(96, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(97, "Icon", "delete");
                                cell.AddAttribute(98, "Size", ButtonSize.Medium);
                                cell.AddAttribute(99, "Shade", Shade.Lighter);
                                cell.AddAttribute(100, "Variant", Variant.Flat);
                                cell.AddAttribute(101, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, dieselTankMonitoring)));
                                // Stops the button's click from propagating to the surrounding row
                                // element.
                                cell.AddEventStopPropagationAttribute(102, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Runs after each render and sets grid0, which Search, AddButtonClick,
                        // ShowPending and the delete path rely on.
                        gridColumn.AddComponentReferenceCapture(103, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one bound column. The region gives each call its own sequence scope, so the inner
        /// numbers 0 to 3 can repeat across calls without clashing with the outer numbering.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible)
        {
            columns.OpenRegion(sequence);
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring>>(0);
            columns.AddAttribute(1, "Property", property);
            columns.AddAttribute(2, "Title", title);
            // The Visible attribute is only emitted when false, so visible columns fall back to
            // the grid column's default.
            if (!visible)
            {
                columns.AddAttribute(3, "Visible", false);
            }
            columns.CloseComponent();
            columns.CloseRegion();
        }
    }
}
