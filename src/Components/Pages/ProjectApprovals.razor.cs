/*
 * Renders an authorized page that lists ProjectApproval records from AOL_ProjectService in a
 * Radzen data grid, with a search box, add and edit dialogs, a delete button on each row, and
 * Excel or CSV export. The first load and each search build a Query whose filter tests sixteen
 * columns against the search text. That query is kept in listQuery, and the rows go into
 * projectApprovals, which BuildRenderTree binds to the grid. The grid instance is captured into
 * grid0 during rendering, so the paging, reload and export handlers need the page to have rendered
 * once.
 */
using BriviTro.Models;

using BriviTro.Models.AOL_Project;

using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this page, which is served at /project-approvals; its markup
    /// comes from BuildRenderTree below.
    /// </summary>
    [Authorize]
    [Route("/project-approvals")]
    public class ProjectApprovals : ComponentBase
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
        /// Supplies the list fetch, the delete and both export calls used by the handlers here.
        /// </summary>
        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }
        protected string search = "";
        /// <summary>
        /// Last query sent for the list. ExportClick folds it into the export filter, so it is set
        /// at start-up and again on each search.
        /// </summary>
        protected Query listQuery;

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            await grid0.GoToPage(0);
            // Assigning listQuery inside the call keeps the export filter in step with the rows on
            // screen; the new rows reach the grid through its Data attribute on the next render.
            projectApprovals = await AOL_ProjectService.GetProjectApprovals(listQuery = new Query
            {
                Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.TechnicalFeasibility.Contains(@0) || i.SpaceFeasibility.Contains(@0) || i.UtilityFeasibility.Contains(@0) || i.FeasibilityComments.Contains(@0) || i.TimelineEstimate.Contains(@0) || i.FeasibilityStatus.Contains(@0) || i.DeptApprovedBy.Contains(@0) || i.EngApprovedBy.Contains(@0) || i.QaApprovedBy.Contains(@0) || i.SafetyApprovedBy.Contains(@0) || i.FinanceApprovedBy.Contains(@0) || i.MgmtApprovedBy.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.RejectionReason.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        protected IEnumerable<BriviTro.Models.AOL_Project.ProjectApproval> projectApprovals;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree and null before the first render.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectApproval> grid0;
        /// <summary>
        /// Loads the first list before the page renders, using the same filter as Search with the
        /// empty initial search text, and records that query in listQuery.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            projectApprovals = await AOL_ProjectService.GetProjectApprovals(listQuery = new Query
            {
                Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.TechnicalFeasibility.Contains(@0) || i.SpaceFeasibility.Contains(@0) || i.UtilityFeasibility.Contains(@0) || i.FeasibilityComments.Contains(@0) || i.TimelineEstimate.Contains(@0) || i.FeasibilityStatus.Contains(@0) || i.DeptApprovedBy.Contains(@0) || i.EngApprovedBy.Contains(@0) || i.QaApprovedBy.Contains(@0) || i.SafetyApprovedBy.Contains(@0) || i.FinanceApprovedBy.Contains(@0) || i.MgmtApprovedBy.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.RejectionReason.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        /// <summary>
        /// OpenAsync completes when the dialog closes, so the grid reload runs after the add dialog
        /// is dismissed, whether or not anything was saved in it.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddProjectApproval>("Add ProjectApproval", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectApproval> args)
        {
            // Opens the edit dialog on a row double-click, passing only the row's Id as the
            // dialog's Id parameter and not the row object.
            await DialogService.OpenAsync<EditProjectApproval>("Edit ProjectApproval", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Project.ProjectApproval projectApproval)
        {
            try
            {
                // Confirm yields a nullable bool, and comparing it with true treats a dismissed
                // dialog (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ProjectService.DeleteProjectApproval(id:projectApproval.Id);
                    // Only a non-null result from the service triggers a reload; a null result
                    // leaves the grid as it was and shows no message.
                    if (deleteResult != null)
                    {
                      await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // An exception from the confirm, the delete or the reload ends here. The exception
                // itself is dropped, and the user sees one generic error notification.
                NotificationService.Notify(new NotificationMessage
                {
                  Severity = NotificationSeverity.Error,
                  Summary = "Error",
                  Detail = "Unable to delete ProjectApproval"
                });
            }
        }
        /// <summary>
        /// Receives both the split button's items and its main part, and uses the item's Value to
        /// choose the format.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // The export query reuses the grid's current filter and sort order. Select lists
                // each visible column that has a Property, joined by commas, and gives a dotted
                // path a flat alias: "Project.Title" becomes "Project.Title as ProjectTitle".
                // Columns with no Property, such as the delete column, are left out.
                await AOL_ProjectService.ExportProjectApprovalsToCSV(new Query
{
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, $"ProjectApprovals");
            }

            // A null item also goes to Excel, which makes Excel the default. "csv" and "xlsx"
            // exclude each other, so at most one export runs per click.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_ProjectService.ExportProjectApprovalsToExcel(new Query
{
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ProjectApprovals");
            }
        }

        /// <summary>
        /// Property names and header titles for the data columns, in display order. Property must
        /// name a ProjectApproval member for the grid to bind it. Because export selects from the
        /// grid's visible columns, adding a pair here also adds that field to both export formats.
        /// </summary>
        private static readonly (string Property, string Title)[] gridColumns = new[]
        {
            ("Id", "Id"),
            ("ProjectId", "Project Id"),
            ("ProjectTitle", "Project Title"),
            ("TechnicalFeasibility", "Technical Feasibility"),
            ("SpaceFeasibility", "Space Feasibility"),
            ("UtilityFeasibility", "Utility Feasibility"),
            ("FeasibilityComments", "Feasibility Comments"),
            ("BudgetEstimate", "Budget Estimate"),
            ("TimelineEstimate", "Timeline Estimate"),
            ("FeasibilityStatus", "Feasibility Status"),
            ("DeptApprovedBy", "Dept Approved By"),
            ("DeptApprovedDate", "Dept Approved Date"),
            ("EngApprovedBy", "Eng Approved By"),
            ("EngApprovedDate", "Eng Approved Date"),
            ("QaApprovedBy", "Qa Approved By"),
            ("QaApprovedDate", "Qa Approved Date"),
            ("SafetyApprovedBy", "Safety Approved By"),
            ("SafetyApprovedDate", "Safety Approved Date"),
            ("FinanceApprovedBy", "Finance Approved By"),
            ("FinanceApprovedDate", "Finance Approved Date"),
            ("MgmtApprovedBy", "Mgmt Approved By"),
            ("MgmtApprovedDate", "Mgmt Approved Date"),
            ("ApprovalStatus", "Approval Status"),
            ("RejectionReason", "Rejection Reason"),
        };

        /// <summary>
        /// Builds the page markup by hand: a title, a header row holding the export and add
        /// buttons, the search box, and the grid. Each sequence number is a fixed literal tied to
        /// its place in this code, which Blazor's diffing relies on. Keep them constant and
        /// increasing when inserting nodes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title from this content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ProjectApprovals")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(8);
                    row.AddAttribute(9, "Size", (int?)12);
                    row.AddAttribute(10, "SizeMD", (int?)6);
                    row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenText>(12);
                        column.AddAttribute(13, "Text", "ProjectApprovals");
                        column.AddAttribute(14, "TextStyle", TextStyle.H3);
                        column.AddAttribute(15, "TagName", TagName.H1);
                        column.AddAttribute(16, "Style", "margin: 0");
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(17);
                    row.AddAttribute(18, "Size", (int?)12);
                    row.AddAttribute(19, "SizeMD", (int?)6);
                    row.AddAttribute(20, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(21);
                        column.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(23, "AlignItems", AlignItems.Center);
                        column.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        column.AddAttribute(25, "Gap", "0.5rem");
                        column.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddAttribute(28, "Icon", "get_app");
                            buttons.AddAttribute(29, "Text", "Export");
                            // ExportClick handles both the items below and the main part of the
                            // button.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddAttribute(35, "Text", "Excel");
                                items.AddAttribute(36, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "CSV");
                                items.AddAttribute(39, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(40);
                            buttons.AddAttribute(41, "Icon", "add_circle_outline");
                            buttons.AddAttribute(42, "Text", "Add");
                            buttons.AddAttribute(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(44, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(45);
                stack.AddAttribute(46, "Placeholder", "Search ...");
                stack.AddAttribute(47, "Style", "display: block; width: 100%");
                // oninput calls Search on every keystroke rather than on change, so each character
                // typed triggers a new query.
                stack.AddAttribute(48, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(49, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(50);
                stack.AddAttribute(51, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(52);
                    row.AddAttribute(53, "SizeMD", (int?)12);
                    row.AddAttribute(54, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectApproval>>(55);
                        column.AddAttribute(56, "ColumnWidth", "200px");
                        column.AddAttribute(57, "AllowFiltering", true);
                        column.AddAttribute(58, "AllowPaging", true);
                        column.AddAttribute(59, "AllowSorting", true);
                        column.AddAttribute(60, "ShowPagingSummary", true);
                        // Page sizes the user can choose from in the grid's pager.
                        column.AddAttribute(61, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Data is read at each render, so replacing projectApprovals in Search or
                        // OnInitializedAsync shows the new rows on the next render.
                        column.AddAttribute(62, "Data", projectApprovals);
                        column.AddAttribute(63, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectApproval>>(this, EditRow));
                        column.AddAttribute(64, "Columns", (RenderFragment)(columns =>
                        {
                            // The sequence numbers 65 to 67 repeat for every column in this loop;
                            // they mark the position in code, not the item, which is the usual
                            // pattern for loops.
                            foreach (var gridColumn in gridColumns)
                            {
                                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectApproval>>(65);
                                columns.AddAttribute(66, "Property", gridColumn.Property);
                                columns.AddAttribute(67, "Title", gridColumn.Title);
                                columns.CloseComponent();
                            }

                            // Trailing column with no Property, so it is not filtered, sorted or
                            // exported; its template draws the delete button.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectApproval>>(68);
                            columns.AddAttribute(69, "Filterable", false);
                            columns.AddAttribute(70, "Sortable", false);
                            columns.AddAttribute(71, "Width", "70px");
                            columns.AddAttribute(72, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(73, "Template", (RenderFragment<BriviTro.Models.AOL_Project.ProjectApproval>)(projectApproval => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(74);
                                cell.AddAttribute(75, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(76, "Icon", "delete");
                                cell.AddAttribute(77, "Size", ButtonSize.Medium);
                                cell.AddAttribute(78, "Shade", Shade.Lighter);
                                cell.AddAttribute(79, "Variant", Variant.Flat);
                                // The lambda captures this row's projectApproval, so each button
                                // deletes its own record.
                                cell.AddAttribute(80, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, projectApproval)));
                                // Stops the click from bubbling up to the row, so pressing delete
                                // does not also count as a click on that row.
                                cell.AddEventStopPropagationAttribute(81, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the grid instance in grid0 once it exists. Search, the add and
                        // delete handlers and ExportClick all dereference grid0, so they depend on
                        // this having run.
                        column.AddComponentReferenceCapture(82, value => grid0 = (RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectApproval>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
