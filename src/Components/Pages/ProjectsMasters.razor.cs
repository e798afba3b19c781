/*
 * A routed, authorization-marked Blazor page that lists project master records in a Radzen data
 * grid, with search, status filtering from the query string, delete, view and edit navigation, and
 * export. OnInitializedAsync loads rows through AOL_ProjectService using the Dynamic LINQ
 * predicate from StatusFilter. Search re-queries on each keystroke and applies the same status
 * predicate to the result. The markup is built by hand in BuildRenderTree, RenderHeader,
 * RenderGrid and RenderColumns. RenderGrid captures the grid into grid0, which Search,
 * AddButtonClick, GridDeleteButtonClick and ExportClick then use, so those handlers depend on a
 * first render having happened.
 */
using BriviTro.Models.AOL_Project;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/projects-masters")]
    public class ProjectsMasters : ComponentBase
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
        public AOL_ProjectService AOL_ProjectService { get; set; }

        /// <summary>
        /// Status name read from the URL query string, e.g. /projects-masters?filter=Delayed;
        /// StatusFilter turns it into a predicate.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }

        /// <summary>
        /// Rows bound to the grid's Data attribute; replaced wholesale by OnInitializedAsync and by
        /// every Search call.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Project.ProjectsMaster> projectsMasters;

        /// <summary>
        /// Set by the component reference capture in RenderGrid, so it is null until the grid has
        /// rendered once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectsMaster> grid0;

        protected string search = "";
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// One entry per data column, read by RenderColumns as (Property, Title, Visible, Width).
        /// Only ProjectId, ProjectTitle and ProjectStatus are shown by default. A null Width adds
        /// no Width attribute, so the grid-wide ColumnWidth of 200px applies. The order here is the
        /// column order in the grid.
        /// </summary>
        private static readonly (string Property, string Title, bool Visible, string Width)[] dataColumns =
        {
            ("Id", "Id", false, null),
            ("ProjectId", "Project Id", true, null),
            ("ProjectTitle", "Project Title", true, "auto"),
            ("ProjectCode", "Project Code", false, null),
            ("ProjectCategory", "Project Category", false, null),
            ("Location", "Location", false, null),
            ("RequestingDepartment", "Requesting Department", false, null),
            ("RequestedBy", "Requested By", false, null),
            ("ProjectOwner", "Project Owner", false, null),
            ("Description", "Description", false, null),
            ("Justification", "Justification", false, null),
            ("VendorName", "Vendor Name", false, null),
            ("Currency", "Currency", false, null),
            ("CapexOpex", "Capex Opex", false, null),
            ("GxpType", "Gxp Type", false, null),
            ("ChangeControlNumber", "Change Control Number", false, null),
            ("ProjectType", "Project Type", false, null),
            ("BaselineStartDate", "Baseline Start Date", false, null),
            ("BaselineEndDate", "Baseline End Date", false, null),
            ("ExpectedStartDate", "Expected Start Date", false, null),
            ("ExpectedCompletion", "Expected Completion", false, null),
            ("EstimatedBudget", "Estimated Budget", false, null),
            ("ApprovedBudget", "Approved Budget", false, null),
            ("ActualBudget", "Actual Budget", false, null),
            ("ProjectStatus", "Project Status", true, null),
            ("Priority", "Priority", false, null),
            ("OverallCompletionStatus", "Overall Completion Status", false, null),
            ("DelayFlag", "Delay Flag", false, null),
            ("DelayReason", "Delay Reason", false, null),
            ("RiskLevel", "Risk Level", false, null),
            ("RiskSummary", "Risk Summary", false, null),
            ("CreatedBy", "Created By", false, null),
            ("CreatedAt", "Created At", false, null),
            ("UpdatedBy", "Updated By", false, null),
            ("UpdatedAt", "Updated At", false, null),
            ("AdditionalField1", "Additional Field1", false, null),
            ("AdditionalField2", "Additional Field2", false, null),
            ("AdditionalField3", "Additional Field3", false, null),
            ("AdditionalDatetime1", "Additional Datetime1", false, null),
            ("AdditionalDatetime2", "Additional Datetime2", false, null),
            ("AdditionalDatetime3", "Additional Datetime3", false, null),
        };

        /// <summary>
        /// Wired to the search box's oninput, so it runs on every keystroke rather than on blur.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Returns the pager to the first page before the data is swapped, so a narrower result
            // is not shown from a page past its end.
            await grid0.GoToPage(0);

            // Builds one Dynamic LINQ predicate that ORs Contains over the string columns, all
            // bound to the single parameter @0. Date, budget and Id columns are left out, so
            // typing a date or amount won't match through them.
            var projectsMasterResult = await AOL_ProjectService.GetProjectsMasters(new Query { Filter = @$"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.ProjectCode.Contains(@0) || i.ProjectCategory.Contains(@0) || i.Location.Contains(@0) || i.RequestingDepartment.Contains(@0) || i.RequestedBy.Contains(@0) || i.ProjectOwner.Contains(@0) || i.Description.Contains(@0) || i.Justification.Contains(@0) || i.VendorName.Contains(@0) || i.Currency.Contains(@0) || i.CapexOpex.Contains(@0) || i.GxpType.Contains(@0) || i.ChangeControlNumber.Contains(@0) || i.ProjectType.Contains(@0) || i.ProjectStatus.Contains(@0) || i.Priority.Contains(@0) || i.OverallCompletionStatus.Contains(@0) || i.DelayFlag.Contains(@0) || i.DelayReason.Contains(@0) || i.RiskLevel.Contains(@0) || i.RiskSummary.Contains(@0) || i.CreatedBy.Contains(@0) || i.UpdatedBy.Contains(@0) || i.AdditionalField1.Contains(@0) || i.AdditionalField2.Contains(@0) || i.AdditionalField3.Contains(@0)", FilterParameters = new object[] { search }});
            // Applies the status predicate on top of the text match, so a page opened with
            // ?filter=Pending stays limited to pending rows while searching. With no filter the
            // predicate is "true" and only the text match applies.
            projectsMasters = projectsMasterResult.Where(StatusFilter());
        }
        /// <summary>
        /// Initial load, already narrowed by the status predicate from the query string.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            projectsMasters = await AOL_ProjectService.GetProjectsMasters(new Query { Filter = StatusFilter() });
        }

        /// <summary>
        /// Maps the filter query value to a Dynamic LINQ predicate string. The comparison is exact
        /// and case-sensitive: "Delayed" gives i =&gt; i.ProjectStatus == "Delayed", while
        /// "delayed", an empty value or any unknown status gives "true".
        /// </summary>
        private string StatusFilter()
        {
            string filterCondition = "true"; // default: no filter → show all

            if (!string.IsNullOrEmpty(filter))
            {
                // Handle specific filter values
                if (filter == "Pending")
                {
                    filterCondition = "i => i.ProjectStatus == \"Pending\"";
                }
                else if (filter == "Completed")
                {
                    filterCondition = "i => i.ProjectStatus == \"Completed\"";
                }
                else if (filter == "Delayed")
                {
                    filterCondition = "i => i.ProjectStatus == \"Delayed\"";
                }
            }

            return filterCondition;
        }
        /// <summary>
        /// Awaits the dialog until it closes, and only then reloads the grid so a newly added
        /// record can appear. This button is rendered with Visible false in RenderHeader.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddProjectsMaster>("Add ProjectsMaster", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }
        /// <summary>
        /// Reached from the print button in the first grid column; opens the read-only view route
        /// for that record's Id.
        /// </summary>
        protected void ReportButtonClick(BriviTro.Models.AOL_Project.ProjectsMaster projectsMaster)
        {
            NavigationManager.NavigateTo($"/project-view/{projectsMaster.Id}");
        }
        /// <summary>
        /// Handles RowDoubleClick on the grid: a double-clicked row opens the update route for that
        /// record's Id.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectsMaster> args)
        {
            NavigationManager.NavigateTo($"/project-update/{args.Data.Id}");
        }
        /// <summary>
        /// Deletes only after the user confirms. Any exception from the confirm, the delete or the
        /// reload ends in one error notification instead of propagating.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Project.ProjectsMaster projectsMaster)
        {
            try
            {
                var confirmResult = await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm", null, default);
                // Confirm yields a nullable bool; comparing with true treats a dismissed dialog
                // (null) the same as No.
                if (confirmResult == true)
                {

                    // The grid is reloaded only when the service returns a non-null result; a null
                    // result leaves the grid unchanged with no message.
                    if (await AOL_ProjectService.DeleteProjectsMaster(projectsMaster.Id) != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ProjectsMaster" });
            }
        }

        /// <summary>
        /// Split-button handler. Clicking the main part gives a null item, which exports Excel; the
        /// menu items pass "xlsx" or "csv". Both ifs are tested in turn, but a given value
        /// satisfies at most one.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Exports what the grid currently shows. Its filter, or "true" when empty, and its
                // sort order are reused. Select lists only the visible columns that have a
                // Property, which leaves out the button columns. By default that is
                // "ProjectId,ProjectTitle,ProjectStatus". A dotted property such as "A.B" would
                // become "A.B as AB".
                await AOL_ProjectService.ExportProjectsMastersToCSV(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ProjectsMasters");
            }

            if (args == null || args.Value == "xlsx")
            {
                await AOL_ProjectService.ExportProjectsMastersToExcel(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ProjectsMasters");
            }
        }

        /// <summary>
        /// Hand-written render tree: page title, then a stack holding the header row, the search
        /// box and the grid. Sequence numbers are fixed literals per source position, which
        /// Blazor's diffing relies on to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ProjectsMasters")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                // The header content is rendered by RenderHeader, and RenderGrid below is likewise
                // passed as a RenderFragment.
                stack.AddAttribute(7, "ChildContent", (RenderFragment)RenderHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // Binding oninput instead of onchange makes Search fire per keystroke. Creating
                // the callback with this as receiver re-renders the page after each search, so the
                // grid picks up the new projectsMasters.
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", (int?)12);
                    row.AddAttribute(17, "ChildContent", (RenderFragment)RenderGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Left half holds the page heading; right half holds the export split button and the Add
        /// button, right-aligned.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder header)
        {
            header.OpenComponent<RadzenColumn>(0);
            header.AddAttribute(1, "Size", (int?)12);
            header.AddAttribute(2, "SizeMD", (int?)6);
            header.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddAttribute(5, "Text", "Projects Management");
                column.AddAttribute(6, "TextStyle", TextStyle.H5);
                column.AddAttribute(7, "TagName", TagName.H1);
                column.AddAttribute(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            header.CloseComponent();

            header.OpenComponent<RadzenColumn>(9);
            header.AddAttribute(10, "Size", (int?)12);
            header.AddAttribute(11, "SizeMD", (int?)6);
            header.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddAttribute(14, "Orientation", Orientation.Horizontal);
                column.AddAttribute(15, "AlignItems", AlignItems.Center);
                column.AddAttribute(16, "JustifyContent", JustifyContent.End);
                column.AddAttribute(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
                {
                    // ExportClick receives the chosen RadzenSplitButtonItem; its Value ("xlsx" or
                    // "csv") decides the format.
                    buttons.OpenComponent<RadzenSplitButton>(19);
                    buttons.AddAttribute(20, "Icon", "get_app");
                    buttons.AddAttribute(21, "Text", "Export");
                    buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(23, "Variant", Variant.Flat);
                    buttons.AddAttribute(24, "Shade", Shade.Lighter);
                    // Visible is false, so the export button is not rendered.
                    buttons.AddAttribute(25, "Visible", false);
                    buttons.AddAttribute(26, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(27);
                        items.AddAttribute(28, "Text", "Excel");
                        items.AddAttribute(29, "Value", "xlsx");
                        items.CloseComponent();

                        items.OpenComponent<RadzenSplitButtonItem>(30);
                        items.AddAttribute(31, "Text", "CSV");
                        items.AddAttribute(32, "Value", "csv");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(33);
                    buttons.AddAttribute(34, "Icon", "add_circle_outline");
                    buttons.AddAttribute(35, "Text", "Add");
                    buttons.AddAttribute(36, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(37, "Variant", Variant.Flat);
                    // The Add button is also rendered with Visible false, so AddButtonClick can't
                    // be reached from this page as rendered.
                    buttons.AddAttribute(38, "Visible", false);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            header.CloseComponent();
        }

        /// <summary>
        /// Configures the grid with client-side filtering, sorting and paging over projectsMasters.
        /// Attributes must all be added before the reference capture frame, which Blazor requires
        /// to come after a component's attributes.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder grid)
        {
            grid.OpenComponent<RadzenDataGrid<ProjectsMaster>>(0);
            grid.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            grid.AddAttribute(2, "ColumnWidth", "200px");
            grid.AddAttribute(3, "AllowFiltering", true);
            grid.AddAttribute(4, "AllowPaging", true);
            grid.AddAttribute(5, "AllowSorting", true);
            grid.AddAttribute(6, "ShowPagingSummary", true);
            // The initial PageSize of 5 is one of these options, so the page-size selector starts
            // on a listed value.
            grid.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            grid.AddAttribute(8, "Data", projectsMasters);
            grid.AddAttribute(9, "PageSize", 5);
            grid.AddAttribute(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ProjectsMaster>>(this, EditRow));
            grid.AddAttribute(11, "Columns", (RenderFragment)RenderColumns);
            // Stores the grid instance in grid0 on each render; the other handlers call GoToPage
            // and Reload on it and read its Query and ColumnsCollection.
            grid.AddComponentReferenceCapture(12, value => grid0 = (RadzenDataGrid<ProjectsMaster>)value);
            grid.CloseComponent();
        }

        /// <summary>
        /// Emits the columns in a fixed order: a View/Print button column, one column per
        /// dataColumns entry, then a delete button column.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<RadzenDataGridColumn<ProjectsMaster>>(0);
            columns.AddAttribute(1, "Title", "View/Print");
            columns.AddAttribute(2, "Filterable", false);
            columns.AddAttribute(3, "Sortable", false);
            columns.AddAttribute(4, "Width", "100px");
            columns.AddAttribute(5, "TextAlign", TextAlign.Center);
            // The template closes over each row's record, so the button's handler receives that
            // row's ProjectsMaster.
            columns.AddAttribute(6, "Template", (RenderFragment<ProjectsMaster>)(projectsMaster => button =>
            {
                button.OpenComponent<RadzenButton>(7);
                button.AddAttribute(8, "ButtonStyle", ButtonStyle.Primary);
                button.AddAttribute(9, "Icon", "print");
                button.AddAttribute(10, "Size", ButtonSize.Medium);
                button.AddAttribute(11, "Shade", Shade.Lighter);
                button.AddAttribute(12, "Variant", Variant.Flat);
                button.AddAttribute(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(projectsMaster)));
                // Stops the click from bubbling up from the button into the grid row.
                button.AddEventStopPropagationAttribute(14, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();

            // Each pass reuses sequence numbers 15 to 19, since frames emitted from one loop share
            // source positions.
            foreach (var column in dataColumns)
            {
                columns.OpenComponent<RadzenDataGridColumn<ProjectsMaster>>(15);
                columns.AddAttribute(16, "Property", column.Property);
                columns.AddAttribute(17, "Title", column.Title);
                // Width and Visible are added only when they differ from the default, so omitted
                // entries keep the grid's ColumnWidth and stay visible.
                if (column.Width != null)
                {
                    columns.AddAttribute(18, "Width", column.Width);
                }
                if (!column.Visible)
                {
                    columns.AddAttribute(19, "Visible", false);
                }
                columns.CloseComponent();
            }

            // This column has no Property, so ExportClick's Select leaves it out.
            columns.OpenComponent<RadzenDataGridColumn<ProjectsMaster>>(20);
            columns.AddAttribute(21, "Filterable", false);
            columns.AddAttribute(22, "Sortable", false);
            columns.AddAttribute(23, "Width", "70px");
            columns.AddAttribute(24, "TextAlign", TextAlign.Center);
            columns.AddAttribute(25, "Template", (RenderFragment<ProjectsMaster>)(projectsMaster => button =>
            {
                button.OpenComponent<RadzenButton>(26);
                button.AddAttribute(27, "ButtonStyle", ButtonStyle.Danger);
                button.AddAttribute(28, "Icon", "delete");
                button.AddAttribute(29, "Size", ButtonSize.Medium);
                button.AddAttribute(30, "Shade", Shade.Lighter);
                button.AddAttribute(31, "Variant", Variant.Flat);
                // Passes the row's record along with the click arguments, so GridDeleteButtonClick
                // deletes by that record's Id and not by the selected row.
                button.AddAttribute(32, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, projectsMaster)));
                button.AddEventStopPropagationAttribute(33, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();
        }
    }
}
