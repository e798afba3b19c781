/*
 * A Blazor page at /work-logs that loads work log records from AOL_WORKService and narrows them by
 * optional category and user values taken from the query string. It shows the records in a Radzen
 * data grid whose render tree is built by hand in BuildRenderTree and BuildGrid. Typing in the
 * search box asks the service again with a text filter across the string columns, then applies the
 * same category and user narrowing. The grid reference grid0 is captured while rendering, and the
 * search, add and delete handlers later use it to change page or reload. Rows open a print/view
 * dialog or, on double-click, an edit dialog. Export sends the current list to the service for an
 * Excel file and passes the result to a JavaScript downloadFile function.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using BriviTro;
using BriviTro.Data;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq.Expressions;
using BriviTro.Models.LANRAVEX_WORK;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize makes the router require an authorized user before this page renders.
    /// </summary>
    [Authorize]
    [Route("/work-logs")]
    public class WorkLogs : ComponentBase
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
        /// Source of the record list, the delete operation and the Excel export used below.
        /// </summary>
        [Inject]
        public AOL_WORKService AOL_WORKService { get; set; }

        // Capture filter and user from query string
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }

        /// <summary>
        /// When given, only records whose UpdatedBy is exactly this value, with matching case, stay
        /// in the list (see FilterByCategoryAndUser).
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string user { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// The grid's Data source. OnInitializedAsync and Search replace it as a whole. Because it
        /// comes from deferred Where calls, the filters run again each time it is enumerated.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_WORK.WorkLog> workLogs;

        /// <summary>
        /// Null until the first render runs the reference capture in BuildGrid. Search,
        /// AddButtonClick and GridDeleteButtonClick use it, and they run only from UI that this
        /// render produced.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_WORK.WorkLog> grid0;

        /// <summary>
        /// Last text typed into the search box, starting empty.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on every input event of the search box, so each keystroke triggers a new query. A
        /// null args.Value becomes an empty string through the interpolation.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Goes back to the first page before the data shrinks, so the grid does not stay on a
            // page past the end of a shorter result.
            await grid0.GoToPage(0);

            // @0 in the dynamic LINQ filter is bound to FilterParameters[0], so one search term is
            // matched with Contains against ten string columns joined by OR. Id and the two date
            // columns are not searched. For example, typing "pump" with filter=elec keeps records
            // where any of those columns contains "pump" and WorkCategory contains "elec".
            workLogs = FilterByCategoryAndUser(await AOL_WORKService.GetWorkLogs(new Query()
            {
                Filter = $@"i => i.WorkType.Contains(@0) || i.WorkCategory.Contains(@0) || i.WorkDescription.Contains(@0) || i.WorkStatus.Contains(@0) || i.UpdatedBy.Contains(@0) || i.BeforeFileName.Contains(@0) || i.AfterFileName.Contains(@0) || i.ExtraInput1.Contains(@0) || i.ExtraInput2.Contains(@0) || i.ExtraInput3.Contains(@0)", 
                FilterParameters = new object[] { search }
            }));
        }

        /// <summary>
        /// First load: all records, unfiltered by text, narrowed only by the query-string category
        /// and user.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            workLogs = FilterByCategoryAndUser(await AOL_WORKService.GetWorkLogs());
        }

        /// <summary>
        /// Applies the category rule and then the user rule, so a record must pass both. The
        /// category is skipped when filter is blank or equals "all" in any case. Otherwise it is a
        /// case-insensitive substring match, so filter=Elec keeps "Electrical Maintenance" and
        /// drops records with a blank WorkCategory.
        /// </summary>
        private IEnumerable<BriviTro.Models.LANRAVEX_WORK.WorkLog> FilterByCategoryAndUser(IEnumerable<BriviTro.Models.LANRAVEX_WORK.WorkLog> workLogs)
        {
            // Filter by category if provided
            if (!string.IsNullOrWhiteSpace(filter) && filter.ToLower() != "all")
            {
                // The lambda reads the filter property and lowercases it for each element at
                // enumeration time, not once here.
                workLogs = workLogs
                    .Where(x => !string.IsNullOrWhiteSpace(x.WorkCategory) &&
                                x.WorkCategory.ToLower().Contains(filter.ToLower()));
            }

            // Filter by user if provided
            if (!string.IsNullOrWhiteSpace(user))
            {
                // Plain string equality, so "Ann" does not match "ann". Blank UpdatedBy values are
                // dropped first.
                workLogs = workLogs
                    .Where(x => !string.IsNullOrWhiteSpace(x.UpdatedBy) &&
                                x.UpdatedBy == user);
            }

            // Returns the deferred sequence, or the input unchanged when neither value is set.
            return workLogs;
        }

        /// <summary>
        /// Awaiting OpenAsync waits until the dialog closes, so the grid reloads only after the add
        /// dialog is done.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddWorkLog>("Add WorkLog", null, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Passes the row object under the key "workLog", which must match a parameter name on
        /// WorkView. The dialog has no title and a fixed 1080x920 size, and nothing is reloaded
        /// afterwards.
        /// </summary>
        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_WORK.WorkLog workLog)
        {
            await DialogService.OpenAsync<WorkView>("", new Dictionary<string,object>{{"workLog",workLog}},new DialogOptions() {Width="1080px" ,Height= "920px" , Draggable = true });
        }

        /// <summary>
        /// Triggered by a row double-click. It passes only the Id, so EditWorkLog gets the record
        /// through that key rather than receiving this row object.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_WORK.WorkLog> args)
        {
            await DialogService.OpenAsync<EditWorkLog>("Edit WorkLog", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions() { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Confirm returns a nullable bool, and "== true" treats a dismissed dialog (null) like
        /// "No". The grid reloads only when the delete returns a non-null result. Any exception
        /// from the confirm, the delete or the reload ends in the same error notification.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_WORK.WorkLog workLog)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_WORKService.DeleteWorkLog(workLog.Id);
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete WorkLog" });
            }
        }
        /// <summary>
        /// Any value other than "csv" takes the Excel path. That includes the single "xlsx" item
        /// and a null item, which the ?. allows for. "csv" itself produces no download.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Materializing once runs the deferred filters a single time, so the empty check and
            // the export see the same list.
            var currentWorkLogs = workLogs?.ToList();
            if (currentWorkLogs == null || !currentWorkLogs.Any()) return;

            if (args?.Value != "csv")
            {
                var result = await AOL_WORKService.ExportWorkLogsToExcel(currentWorkLogs);
                // Relies on a JavaScript function named downloadFile being present in the page. It
                // receives the file name, the xlsx MIME type and the service result.
                await JSRuntime.InvokeVoidAsync("downloadFile", "WorkLogs.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", result);
            }
        }

        /// <summary>
        /// Hand-written render tree. The integer sequence numbers let the renderer match frames
        /// between renders. They increase in source order with gaps, and each nested RenderFragment
        /// lambda writes into its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab title to "WorkLogs".
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "WorkLogs")));
            builder.CloseComponent();

            // Page layout from top to bottom: a header row with the heading and buttons, the
            // search box, and a row holding the grid.
            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<RadzenRow>(6);
                page.AddAttribute(7, "AlignItems", AlignItems.Center);
                page.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(9);
                    // Size 12 takes the full row on small screens, and SizeMD 6 takes half from
                    // the md breakpoint up.
                    header.AddAttribute(10, "Size", (int?)12);
                    header.AddAttribute(11, "SizeMD", (int?)6);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenText>(13);
                        column.AddAttribute(14, "Text", "WorkLogs");
                        column.AddAttribute(15, "TextStyle", TextStyle.H5);
                        column.AddAttribute(16, "TagName", TagName.H1);
                        column.AddAttribute(17, "Style", "margin: 0");
                        column.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(19);
                    header.AddAttribute(20, "Size", (int?)12);
                    header.AddAttribute(21, "SizeMD", (int?)6);
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(23);
                        column.AddAttribute(24, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(25, "AlignItems", AlignItems.Center);
                        column.AddAttribute(26, "JustifyContent", JustifyContent.End);
                        column.AddAttribute(27, "Gap", "0.5rem");
                        column.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            // Clicking the main part or the single Excel item both go to
                            // ExportClick.
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddAttribute(30, "Icon", "get_app");
                            buttons.AddAttribute(31, "Text", "Export");
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "Visible", true);
                            buttons.AddAttribute(36, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "Excel");
                                items.AddAttribute(39, "Value", "xlsx");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(41);
                            buttons.AddAttribute(42, "Icon", "add_circle_outline");
                            buttons.AddAttribute(43, "Text", "Add");
                            buttons.AddAttribute(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(45, "Variant", Variant.Flat);
                            buttons.AddAttribute(46, "Visible", false);
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                page.CloseComponent();

                // oninput fires for each keystroke and calls Search directly, with no delay.
                page.OpenComponent<RadzenTextBox>(48);
                page.AddAttribute(49, "Placeholder", "Search ...");
                page.AddAttribute(50, "Style", "display: block; width: 100%; border-radius: 20px");
                page.AddAttribute(51, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddAttribute(52, "aria-label", "Search by all string columns");
                page.CloseComponent();

                page.OpenComponent<RadzenRow>(54);
                page.AddAttribute(55, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(56);
                    row.AddAttribute(57, "SizeMD", (int?)12);
                    // The grid markup is delegated to BuildGrid, which writes into this column's
                    // builder.
                    row.AddAttribute(58, "ChildContent", (RenderFragment)(column => BuildGrid(column)));
                    row.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The grid pages, sorts and filters over workLogs, starting at 5 rows per page with
        /// 5/10/20/30 to choose from. A row double-click opens EditRow.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(59);
            builder.AddAttribute(60, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddAttribute(61, "ColumnWidth", "200px");
            builder.AddAttribute(62, "AllowFiltering", true);
            builder.AddAttribute(63, "AllowPaging", true);
            builder.AddAttribute(64, "AllowSorting", true);
            builder.AddAttribute(65, "ShowPagingSummary", true);
            builder.AddAttribute(66, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            builder.AddAttribute(67, "Data", workLogs);
            builder.AddAttribute(68, "PageSize", 5);
            builder.AddAttribute(69, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(this, EditRow));
            builder.AddAttribute(70, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(71);
                columns.AddAttribute(72, "Title", "View/Print");
                columns.AddAttribute(73, "Filterable", false);
                columns.AddAttribute(74, "Sortable", false);
                columns.AddAttribute(75, "Width", "100px");
                columns.AddAttribute(76, "TextAlign", TextAlign.Center);
                // The template is run once per row, and the closure captures that row's workLog
                // for its click handler.
                columns.AddAttribute(77, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_WORK.WorkLog>)(workLog => printButton =>
                {
                    printButton.OpenComponent<RadzenButton>(78);
                    printButton.AddAttribute(79, "ButtonStyle", ButtonStyle.Primary);
                    printButton.AddAttribute(80, "Icon", "print");
                    printButton.AddAttribute(81, "Size", ButtonSize.Medium);
                    printButton.AddAttribute(82, "Shade", Shade.Lighter);
                    printButton.AddAttribute(83, "Variant", Variant.Flat);
                    printButton.AddAttribute(84, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(args, workLog)));
                    // Stopping propagation keeps the button click from also reaching the row
                    // element underneath.
                    printButton.AddEventStopPropagationAttribute(85, "onclick", true);
                    printButton.CloseComponent();
                }));
                columns.CloseComponent();

                // Each call uses sequence numbers from sequence to sequence+3, so each start must
                // be more than 3 above the previous one. For example, 87 uses 87 to 90 and the
                // next call starts at 92. Id and the ExtraInput columns are hidden.
                AddColumn(columns, 87, "Id", "Id", false);
                AddColumn(columns, 92, "WorkType", "Work Type");
                AddColumn(columns, 96, "WorkCategory", "Work Category");
                AddColumn(columns, 100, "WorkDescription", "Work Description");
                AddColumn(columns, 104, "WorkDoneDate", "Work Done Date");
                AddColumn(columns, 108, "WorkStatus", "Work Status");
                AddColumn(columns, 112, "UpdatedBy", "Updated By");
                AddColumn(columns, 116, "UpdatedDate", "Updated Date");
                AddColumn(columns, 120, "BeforeFileName", "Before File Name");
                AddColumn(columns, 124, "AfterFileName", "After File Name");
                AddColumn(columns, 128, "ExtraInput1", "Extra Input1", false);
                AddColumn(columns, 133, "ExtraInput2", "Extra Input2", false);
                AddColumn(columns, 138, "ExtraInput3", "Extra Input3", false);

                // An untitled action column holding the delete button.
                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(143);
                columns.AddAttribute(144, "Filterable", false);
                columns.AddAttribute(145, "Sortable", false);
                columns.AddAttribute(146, "Width", "70px");
                columns.AddAttribute(147, "TextAlign", TextAlign.Center);
                columns.AddAttribute(148, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_WORK.WorkLog>)(workLog => cell =>
                {
                    // The comma-separated roles mean a user in either role sees the button. No
                    // NotAuthorized content is set, so other users see an empty cell.
                    cell.OpenComponent<AuthorizeView>(149);
                    cell.AddAttribute(150, "Roles", "TRAC_Admin,TRAC_Manager");
                    cell.AddAttribute(151, "Authorized", (RenderFragment<AuthenticationState>)(context => deleteButton =>
                    {
                        deleteButton.OpenComponent<RadzenButton>(152);
                        deleteButton.AddAttribute(153, "ButtonStyle", ButtonStyle.Danger);
                        deleteButton.AddAttribute(154, "Icon", "delete");
                        deleteButton.AddAttribute(155, "Size", ButtonSize.Medium);
                        deleteButton.AddAttribute(156, "Shade", Shade.Lighter);
                        deleteButton.AddAttribute(157, "Variant", Variant.Flat);
                        deleteButton.AddAttribute(158, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, workLog)));
                        deleteButton.AddEventStopPropagationAttribute(159, "onclick", true);
                        deleteButton.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Reassigns grid0 on each render to the live grid instance.
            builder.AddComponentReferenceCapture(160, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_WORK.WorkLog>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds one column to a WorkLog property by its name string. The Visible attribute is
        /// written only when it is false, so visible columns keep the grid's default.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible = true)
        {
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            if (!visible)
            {
                columns.AddAttribute(sequence + 3, "Visible", false);
            }
            columns.CloseComponent();
        }
    }
}
