/*
 * A Blazor page, reachable only by authorized users, that lists checklist item records in a Radzen
 * data grid and lets the user search, add, edit, delete and export them. Rows come from
 * AOL_MASTER_CHECKLISTService as a Query whose string filter tests seven text columns against one
 * parameter, with the related ChecklistMaster expanded. OnInitializedAsync loads them first, and
 * Search repeats the same query with the typed text. The grid0 field is filled in by the render
 * tree's reference capture, and Search, add, delete and export all act on it, so they depend on
 * the grid having rendered once. Export copies the grid's current filter, sort order and visible
 * columns into a new Query.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using BriviTro;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Route and Authorize together make the page reachable at this path only for users who pass
    /// the default authorization policy.
    /// </summary>
    [Authorize]
    [Route("/checklist-item-masters")]
    public class ChecklistItemMasters : ComponentBase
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
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Bound to the grid's Data attribute, so assigning a new sequence here changes the rows
        /// shown at the next render.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster> checklistItemMasters;
        /// <summary>
        /// Null until the first render completes and the reference capture in BuildRenderTree
        /// assigns it.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster> grid0;
        /// <summary>
        /// Starts empty, so the first load filters on the empty string and every Contains test is
        /// passed by any non-null text value.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on every input event from the search box, so each keystroke issues a new query
        /// built from the whole current text.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            // Returns the pager to the first page before the rows change, so a shorter result
            // doesn't leave the grid on a page past its end.
            await grid0.GoToPage(0);

            // The filter is a string expression in which @0 is bound to FilterParameters[0], so
            // the typed text is passed as a value and not spliced into the expression; a row
            // matches if any one of the seven columns contains it.
            checklistItemMasters = await AOL_MASTER_CHECKLISTService.GetChecklistItemMasters(new Query
            {
                Filter = $@"i => i.CheckPoints.Contains(@0) || i.ResponseType.Contains(@0) || i.CreatedBy.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        /// <summary>
        /// Uses the same filter text and expansion as Search, so both show the same columns and
        /// related data; the difference lies only in when search holds text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            checklistItemMasters = await AOL_MASTER_CHECKLISTService.GetChecklistItemMasters(new Query
            {
                Filter = $@"i => i.CheckPoints.Contains(@0) || i.ResponseType.Contains(@0) || i.CreatedBy.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        /// <summary>
        /// Awaiting OpenAsync waits until the add dialog is closed; only then is the grid reloaded,
        /// so a record saved in the dialog can appear.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChecklistItemMaster>("Add ChecklistItemMaster", null, new DialogOptions { Resizable = false, Draggable = false });
            // Only the grid is reloaded here; the checklistItemMasters field is not reassigned.
            await grid0.Reload();
        }

        /// <summary>
        /// Fires on a row double-click; the dialog receives just the row's key under the parameter
        /// name ItemId, not the row object.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster> args)
        {
            await DialogService.OpenAsync<EditChecklistItemMaster>("Edit ChecklistItemMaster", new Dictionary<string, object> { {"ItemId", args.Data.ItemId} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// The delete button's click is wired with its row captured in a closure, so this handler
        /// always receives the record that belongs to the clicked row.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster checklistItemMaster)
        {
            try
            {
                // Confirm yields a nullable bool, and comparing with true treats a dismissed
                // dialog (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistItemMaster(checklistItemMaster.ItemId);

                    // The grid is refreshed only when the service returns a non-null result; with
                    // a null result nothing on screen changes.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ChecklistItemMaster" });
            }
        }

        /// <summary>
        /// Value "csv" goes to the CSV export, while "xlsx" or a null item goes to the Excel
        /// export; other values export nothing.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistItemMastersToCSV(new Query
{
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
    OrderBy = $@"{grid0.Query.OrderBy}",
    Expand = "ChecklistMaster",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ChecklistItemMasters");
            }

            // A null item falls into this branch because the check runs before Value is read,
            // which also keeps the null from being dereferenced.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistItemMastersToExcel(new Query
{
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
    OrderBy = $@"{grid0.Query.OrderBy}",
    Expand = "ChecklistMaster",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ChecklistItemMasters");
            }
        }

        /// <summary>
        /// The markup is built by hand, and each sequence number is a fixed literal so Blazor's
        /// diff can match elements across renders; gaps are allowed, but a number must stay tied to
        /// the same element.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ChecklistItemMasters")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddAttribute(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(9);
                    // On the 12-column grid, Size 12 with SizeMD 6 gives full width on small
                    // screens and half width from medium up.
                    headerRow.AddAttribute(10, "Size", (int?)12);
                    headerRow.AddAttribute(11, "SizeMD", (int?)6);
                    headerRow.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddAttribute(14, "Text", "Checklist Items List");
                        titleColumn.AddAttribute(15, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(16, "TagName", TagName.H1);
                        titleColumn.AddAttribute(17, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(19);
                    headerRow.AddAttribute(20, "Size", (int?)12);
                    headerRow.AddAttribute(21, "SizeMD", (int?)6);
                    headerRow.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddAttribute(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddAttribute(25, "AlignItems", AlignItems.Center);
                        buttonColumn.AddAttribute(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddAttribute(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddAttribute(30, "Icon", "get_app");
                            buttons.AddAttribute(31, "Text", "Export");
                            // The split button calls ExportClick with the clicked item, whose
                            // Value is "xlsx" or "csv" as set on the two items below.
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            // Rendered with Visible false, so the export menu is not shown on the
                            // page.
                            buttons.AddAttribute(35, "Visible", false);
                            buttons.AddAttribute(36, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "Excel");
                                items.AddAttribute(39, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(41);
                                items.AddAttribute(42, "Text", "CSV");
                                items.AddAttribute(43, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(45);
                            buttons.AddAttribute(46, "Icon", "add_circle_outline");
                            buttons.AddAttribute(47, "Text", "Add");
                            buttons.AddAttribute(48, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(49, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(51);
                stack.AddAttribute(52, "Placeholder", "Search ...");
                stack.AddAttribute(53, "Style", "display: block; width: 100%; border-radius: 20px");
                // Wires the raw oninput event so Search sees every change as it is typed, rather
                // than waiting for the box to lose focus.
                stack.AddAttribute(54, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(55, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(57);
                stack.AddAttribute(58, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(59);
                    gridRow.AddAttribute(60, "SizeMD", (int?)12);
                    gridRow.AddAttribute(61, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<ChecklistItemMaster>>(62);
                        gridColumn.AddAttribute(63, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(64, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(65, "AllowFiltering", true);
                        gridColumn.AddAttribute(66, "AllowPaging", true);
                        gridColumn.AddAttribute(67, "AllowSorting", true);
                        gridColumn.AddAttribute(68, "ShowPagingSummary", true);
                        // The page-size choices offered by the pager; ShowPagingSummary adds the
                        // row and page count beside it.
                        gridColumn.AddAttribute(69, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        gridColumn.AddAttribute(70, "Data", checklistItemMasters);
                        gridColumn.AddAttribute(71, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ChecklistItemMaster>>(this, EditRow));
                        gridColumn.AddAttribute(72, "Columns", (RenderFragment)(columns =>
                        {
                            // Each call uses its start number and the next three, so the start
                            // values below are at least four apart; 73 uses 73 to 76, and the next
                            // call starts at 77.
                            AddColumn(columns, 73, "ItemId", "Item Id", true);
                            AddColumn(columns, 77, "ChecklistMaster.ChecklistNumber", "Checklist Master", true);
                            AddColumn(columns, 81, "SequenceNo", "Sequence No", false);
                            AddColumn(columns, 86, "CheckPoints", "Check Points", true);
                            AddColumn(columns, 90, "ResponseType", "Response Type", false);
                            AddColumn(columns, 95, "IsMandatory", "Is Mandatory", false);
                            AddColumn(columns, 100, "CreatedBy", "Created By", true);
                            AddColumn(columns, 104, "CreatedDate", "Created Date", true);
                            AddColumn(columns, 108, "ExtraText1", "Extra Text1", false);
                            AddColumn(columns, 113, "ExtraText2", "Extra Text2", false);
                            AddColumn(columns, 118, "ExtraText3", "Extra Text3", false);
                            AddColumn(columns, 123, "ExtraText4", "Extra Text4", false);
                            AddColumn(columns, 128, "ExtraDate1", "Extra Date1", false);
                            AddColumn(columns, 133, "ExtraDate2", "Extra Date2", false);
                            AddColumn(columns, 138, "ExtraDate3", "Extra Date3", false);
                            AddColumn(columns, 143, "ExtraDate4", "Extra Date4", false);

                            columns.OpenComponent<RadzenDataGridColumn<ChecklistItemMaster>>(148);
                            columns.AddAttribute(149, "Filterable", false);
                            columns.AddAttribute(150, "Sortable", false);
                            columns.AddAttribute(151, "Width", "70px");
                            columns.AddAttribute(152, "TextAlign", TextAlign.Center);
                            // Each row's template captures that row's record, so the button's
                            // click handler deletes the right item.
                            columns.AddAttribute(153, "Template", (RenderFragment<ChecklistItemMaster>)(checklistItemMaster => deleteCell =>
                            {
                                deleteCell.OpenComponent<RadzenButton>(154);
                                deleteCell.AddAttribute(155, "ButtonStyle", ButtonStyle.Danger);
                                deleteCell.AddAttribute(156, "Icon", "delete");
                                deleteCell.AddAttribute(157, "Size", ButtonSize.Medium);
                                deleteCell.AddAttribute(158, "Shade", Shade.Lighter);
                                deleteCell.AddAttribute(159, "Variant", Variant.Flat);
                                deleteCell.AddAttribute(160, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, checklistItemMaster)));
                                // Stops the click from bubbling up to the row, so pressing delete
                                // does not also count toward the row's own click handling.
                                deleteCell.AddEventStopPropagationAttribute(161, "onclick", true);
                                deleteCell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid in grid0 each time the grid renders; handlers
                        // that call grid0 depend on this having happened.
                        gridColumn.AddComponentReferenceCapture(162, value => grid0 = (RadzenDataGrid<ChecklistItemMaster>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence + 3, so callers must space their start numbers by at
        /// least four.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible)
        {
            columns.OpenComponent<RadzenDataGridColumn<ChecklistItemMaster>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            // Visible is set only when false, so visible columns keep the grid's default; hidden
            // columns also drop out of the export's Select, which reads GetVisible.
            if (!visible)
            {
                columns.AddAttribute(sequence + 3, "Visible", false);
            }
            columns.CloseComponent();
        }
    }
}
