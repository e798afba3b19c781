/*
 * An authorized Blazor page that lists change control action records in a Radzen data grid, built
 * in code with RenderTreeBuilder. On init it loads records through the AOLCCF service, using a
 * Dynamic LINQ filter that matches the search text against thirteen string columns. Each search
 * rebuilds that query, returns the grid to page 0 and reloads. The last query is kept in
 * listQuery, so export can combine it with the grid's own column filters and sort, and export only
 * the visible bound columns to CSV or Excel. Double-clicking a row opens an edit dialog, and each
 * row's delete button asks for confirmation, deletes the record and reloads the grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOLCCF;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can reach this page, and RouteAttribute registers it at
    /// /change-control-actions.
    /// </summary>
    [Authorize]
    [Route("/change-control-actions")]
    public class ChangeControlActions : ComponentBase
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

        /// <summary>
        /// Data access for the records: loads them with a Query, deletes one by Id and writes the
        /// CSV or Excel exports.
        /// </summary>
        [Inject]
        public AOLCCFService AOLCCFService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Result set bound to the grid's Data. It is replaced on init and on each search, and read
        /// whenever BuildRenderTree runs.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOLCCF.ChangeControlAction> changeControlActions;

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree, so it stays null until
        /// the first render. Search, delete, add and export all depend on the page having rendered.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOLCCF.ChangeControlAction> grid0;
        protected string search = "";
        /// <summary>
        /// Last query sent to the service. ExportClick hands it, with the grid's own filter, to
        /// ListExport.Filter so exported rows follow the search.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Property name and header title of each data column, rendered in this order. Property
        /// must name a member of ChangeControlAction, because the grid binds, sorts and filters by
        /// it and export selects by it.
        /// </summary>
        private static readonly (string Property, string Title)[] gridColumns =
        {
            ("Id", "Id"),
            ("CcfNumber", "Ccf Number"),
            ("ActionDescription", "Action Description"),
            ("ResponsibleDepartment", "Responsible Department"),
            ("ResponsiblePerson", "Responsible Person"),
            ("TargetDate", "Target Date"),
            ("CompletionDate", "Completion Date"),
            ("AttachmentFileName", "Attachment File Name"),
            ("ActionStatus", "Action Status"),
            ("AcceptedBy", "Accepted By"),
            ("AcceptanceStatus", "Acceptance Status"),
            ("AcceptanceDate", "Acceptance Date"),
            ("AcceptanceRemarks", "Acceptance Remarks"),
            ("ApproverName", "Approver Name"),
            ("ApprovalRole", "Approval Role"),
            ("ApprovalStatus", "Approval Status"),
            ("ApprovalComments", "Approval Comments"),
            ("ApprovalDate", "Approval Date"),
            ("CreatedDate", "Created Date"),
            ("LastUpdatedDate", "Last Updated Date")
        };

        protected async Task Search(ChangeEventArgs args)
        {
            // String interpolation turns a null Value into an empty string, which keeps the filter
            // parameter non-null.
            search = $"{args.Value}";

            // Paging is reset first so the grid does not keep a page index past the end of a new,
            // possibly smaller, result.
            await grid0.GoToPage(0);

            // Assigning listQuery inside the call keeps the export filter in step with the rows
            // shown.
            changeControlActions = await AOLCCFService.GetChangeControlActions(listQuery = new Query { Filter = $@"i => i.CcfNumber.Contains(@0) || i.ActionDescription.Contains(@0) || i.ResponsibleDepartment.Contains(@0) || i.ResponsiblePerson.Contains(@0) || i.AttachmentFileName.Contains(@0) || i.ActionStatus.Contains(@0) || i.AcceptedBy.Contains(@0) || i.AcceptanceStatus.Contains(@0) || i.AcceptanceRemarks.Contains(@0) || i.ApproverName.Contains(@0) || i.ApprovalRole.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.ApprovalComments.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Loads the starting list with the same filter text as Search, while search is still
        /// empty. The filter string appears in both methods, so a column added to one must also be
        /// added to the other.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            changeControlActions = await AOLCCFService.GetChangeControlActions(listQuery = new Query { Filter = $@"i => i.CcfNumber.Contains(@0) || i.ActionDescription.Contains(@0) || i.ResponsibleDepartment.Contains(@0) || i.ResponsiblePerson.Contains(@0) || i.AttachmentFileName.Contains(@0) || i.ActionStatus.Contains(@0) || i.AcceptedBy.Contains(@0) || i.AcceptanceStatus.Contains(@0) || i.AcceptanceRemarks.Contains(@0) || i.ApproverName.Contains(@0) || i.ApprovalRole.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.ApprovalComments.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Waits for the add dialog to close before reloading, so a newly saved record appears in
        /// the grid.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChangeControlAction>("Add ChangeControlAction", null);
            await grid0.Reload();
        }

        /// <summary>
        /// Passes the row's Id to the edit dialog under the key "Id". The dialog component receives
        /// it as a parameter of that name.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOLCCF.ChangeControlAction> args)
        {
            await DialogService.OpenAsync<EditChangeControlAction>("Edit ChangeControlAction", new Dictionary<string, object> { {"Id", args.Data.Id} });
        }
        /// <summary>
        /// Confirm returns a nullable bool, so comparing with true treats a dismissed dialog (null)
        /// like No. The grid reloads only when the service returns a non-null result. Any exception
        /// from the confirm, the delete or the reload becomes an error notification instead of
        /// reaching the renderer.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOLCCF.ChangeControlAction changeControlAction)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOLCCFService.DeleteChangeControlAction(id:changeControlAction.Id);

                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = @"Error", Detail = "Unable to delete ChangeControlAction" });
            }
        }
        /// <summary>
        /// Handles the split button. A null args, from the main part of the button rather than an
        /// item, exports Excel, as does the Excel item; the CSV item exports CSV, and any other
        /// value exports nothing. Both exports build the same query: ListExport.Filter merges the
        /// grid's filter with listQuery, the order follows the grid's sort, and Select lists the
        /// visible bound columns.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if(args?.Value == "csv")
            {
                // Interpolating OrderBy yields an empty string when the grid has no sort. The
                // delete column has no Property, so the IsNullOrEmpty check keeps it out of
                // Select. A nested path is aliased without its dots, so "A.B" becomes "A.B as AB".
                await AOLCCFService.ExportChangeControlActionsToCSV(new Query() { Filter = ListExport.Filter(grid0.Query.Filter, listQuery), OrderBy = $"{grid0.Query.OrderBy}", Expand = "", Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property)) }, "ChangeControlActions");
            }

            // This is a separate if, not an else, but "csv" and "xlsx" are distinct values, so at
            // most one export runs per click.
            if (args == null || args.Value == "xlsx")
            {
                await AOLCCFService.ExportChangeControlActionsToExcel(new Query() { Filter = ListExport.Filter(grid0.Query.Filter, listQuery), OrderBy = $"{grid0.Query.OrderBy}", Expand = "", Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property)) }, "ChangeControlActions");
            }
        }

        /// <summary>
        /// Renders, in order, the page title, a header row with the export and add buttons, the
        /// search box and the grid. Sequence numbers are fixed per source position, and Blazor's
        /// diffing uses them to match frames between renders. Inside the column loop, every column
        /// reuses sequences 74 to 76, the usual pattern for frames repeated from one position. Each
        /// nested component gets its content as a RenderFragment lambda with its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ChangeControlActions")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddAttribute(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(9);
                    headerRow.AddAttribute(10, "Size", (int?)12);
                    headerRow.AddAttribute(11, "SizeMD", (int?)6);
                    headerRow.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddAttribute(14, "Text", "Change Control Actions");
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
                            // The main button and both items route here, and the clicked item
                            // arrives as the argument.
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddAttribute(37, "Text", "Excel");
                                items.AddAttribute(38, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(40);
                                items.AddAttribute(41, "Text", "CSV");
                                items.AddAttribute(42, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(44);
                            buttons.AddAttribute(45, "Icon", "add_circle_outline");
                            buttons.AddAttribute(46, "Text", "Add");
                            buttons.AddAttribute(47, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(48, "Variant", Variant.Flat);
                            buttons.AddAttribute(49, "Visible", false);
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
                // Bound to oninput, so Search runs and queries the service on each keystroke, not
                // only when the box loses focus.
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
                        gridColumn.OpenComponent<RadzenDataGrid<BriviTro.Models.AOLCCF.ChangeControlAction>>(62);
                        gridColumn.AddAttribute(63, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(64, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(65, "AllowFiltering", true);
                        gridColumn.AddAttribute(66, "FilterMode", FilterMode.SimpleWithMenu);
                        gridColumn.AddAttribute(67, "AllowPaging", true);
                        gridColumn.AddAttribute(68, "AllowSorting", true);
                        gridColumn.AddAttribute(69, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(70, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Read when the tree is built. A replaced changeControlActions appears on
                        // the re-render Blazor performs after the event handler that replaced it
                        // completes.
                        gridColumn.AddAttribute(71, "Data", changeControlActions);
                        gridColumn.AddAttribute(72, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.AOLCCF.ChangeControlAction>>(this, EditRow));
                        gridColumn.AddAttribute(73, "Columns", (RenderFragment)(columns =>
                        {
                            // Emits one bound column per entry of gridColumns, so adding a tuple
                            // there adds a grid column and makes it eligible for export.
                            foreach (var column in gridColumns)
                            {
                                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOLCCF.ChangeControlAction>>(74);
                                columns.AddAttribute(75, "Property", column.Property);
                                columns.AddAttribute(76, "Title", column.Title);
                                columns.CloseComponent();
                            }

                            // Action column with no Property: it is neither filterable nor
                            // sortable and is left out of exports.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOLCCF.ChangeControlAction>>(154);
                            columns.AddAttribute(155, "Filterable", false);
                            columns.AddAttribute(156, "Sortable", false);
                            columns.AddAttribute(157, "Width", "70px");
                            columns.AddAttribute(158, "TextAlign", TextAlign.Center);
                            // The template receives each row as changeControlAction, and the click
                            // lambda captures it so every button deletes its own row.
                            columns.AddAttribute(159, "Template", (RenderFragment<BriviTro.Models.AOLCCF.ChangeControlAction>)(changeControlAction => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(160);
                                cell.AddAttribute(161, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(162, "Icon", "delete");
                                cell.AddAttribute(163, "Size", ButtonSize.Medium);
                                cell.AddAttribute(164, "Shade", Shade.Lighter);
                                cell.AddAttribute(165, "Variant", Variant.Flat);
                                cell.AddAttribute(166, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, changeControlAction)));
                                // Stops the click from bubbling up to the grid row, so pressing
                                // delete does not also reach the row's handlers.
                                cell.AddEventStopPropagationAttribute(167, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid instance in grid0 after each render, for use by
                        // Search, delete, add and export.
                        gridColumn.AddComponentReferenceCapture(168, value => grid0 = (RadzenDataGrid<BriviTro.Models.AOLCCF.ChangeControlAction>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
