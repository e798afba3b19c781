/*
 * Shows ProjectClosure records in a Radzen data grid whose markup is built in C#, with a search
 * box, CSV or Excel export, and dialogs to add, edit and delete records. Loading and searching
 * both send AOL_ProjectService a Query whose dynamic LINQ filter tests ten string columns for the
 * search text. Each such Query is kept in listQuery so that export can combine it with the grid's
 * own column filters. The grid instance is captured into grid0 during rendering, and the click and
 * input handlers use it to change page, reload or read columns.
 */
using BriviTro.Models.AOL_Project;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can open this page; the Route attribute maps it to
    /// /project-closures.
    /// </summary>
    [Authorize]
    [Route("/project-closures")]
    public class ProjectClosures : ComponentBase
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
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Starts empty, so the first load sends the filter with an empty search term.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Holds the last Query sent to GetProjectClosures. It is assigned inside that call's
        /// argument, and ExportClick reads it later.
        /// </summary>
        protected Query listQuery;
        /// <summary>
        /// Bound to the text box's oninput event, so it runs and re-queries the service on every
        /// keystroke.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null value into an empty string, so the filter parameter is
            // never null.
            search = $"{args.Value}";

            // Moves the grid to the first page before the results are replaced; a page index kept
            // from a longer list could point past the end of a shorter one.
            await grid0.GoToPage(0);

            // In the filter string, @0 refers to FilterParameters[0], so the one search value is
            // tested against every listed column, joined by OR. A row matches if any of those
            // fields contains the text.
            projectClosures = await AOL_ProjectService.GetProjectClosures(listQuery = new Query { Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.ClosureSummary.Contains(@0) || i.LessonsLearned.Contains(@0) || i.ManagerApprovedBy.Contains(@0) || i.ClosureStatus.Contains(@0) || i.ProjectRating.Contains(@0) || i.ClientFeedback.Contains(@0) || i.AdditionalField2.Contains(@0) || i.AdditionalField3.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Passed to the grid as Data each render, so reassigning it in Search shows the new
        /// results once the handler finishes.
        /// </summary>
        protected IEnumerable<ProjectClosure> projectClosures;

        /// <summary>
        /// Set by the reference capture in RenderGrid. It stays null until the grid has rendered
        /// once.
        /// </summary>
        protected RadzenDataGrid<ProjectClosure> grid0;

        protected override async Task OnInitializedAsync()
        {
            // Uses the same filter text as Search, so listQuery has the same form whichever path
            // set it.
            projectClosures = await AOL_ProjectService.GetProjectClosures(listQuery = new Query { Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.ClosureSummary.Contains(@0) || i.LessonsLearned.Contains(@0) || i.ManagerApprovedBy.Contains(@0) || i.ClosureStatus.Contains(@0) || i.ProjectRating.Contains(@0) || i.ClientFeedback.Contains(@0) || i.AdditionalField2.Contains(@0) || i.AdditionalField3.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // The await returns when the dialog closes, and only then is the grid reloaded.
            await DialogService.OpenAsync<AddProjectClosure>("Add ProjectClosure", null, new DialogOptions { Resizable = false, Draggable = false });
            // projectClosures is not reassigned here, so a new row appears only if the grid's
            // existing data source yields it when enumerated again.
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<ProjectClosure> args)
        {
            // The clicked row's Id is passed as the dialog parameter named "Id".
            await DialogService.OpenAsync<EditProjectClosure>("Edit ProjectClosure", new Dictionary<string, object>() { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// projectClosure is the row captured by the delete button's template in RenderGrid.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, ProjectClosure projectClosure)
        {
            try
            {
                // Confirm returns a nullable bool, so comparing with true treats a dismissed
                // dialog the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ProjectService.DeleteProjectClosure(id:projectClosure.Id);

                    // The grid reloads only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, delete or reload step ends here and becomes the
                // same generic message; the exception itself is not shown.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to delete ProjectClosure"
                });
            }
        }

        /// <summary>
        /// Receives the chosen split-button item. A null item, as from the main button, falls
        /// through to the Excel export.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Select lists only visible columns that have a Property, which leaves out the
                // delete column. A dotted path gets an alias without dots, so "Customer.Name"
                // becomes "Customer.Name as CustomerName".
                await AOL_ProjectService.ExportProjectClosuresToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ProjectClosures");
            }

            // The two checks are separate ifs, but "csv" never equals "xlsx", so one click runs at
            // most one export.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_ProjectService.ExportProjectClosuresToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ProjectClosures");
            }
        }

        /// <summary>
        /// Drives the data columns built in RenderGrid, in this order. Each Property must name a
        /// ProjectClosure member for the column to bind, and those same names become the export
        /// Select.
        /// </summary>
        private static readonly (string Property, string Title)[] gridColumns = new[]
        {
            ("Id", "Id"),
            ("ProjectId", "Project Id"),
            ("ProjectTitle", "Project Title"),
            ("ClosureSummary", "Closure Summary"),
            ("LessonsLearned", "Lessons Learned"),
            ("FinalCost", "Final Cost"),
            ("CostVariance", "Cost Variance"),
            ("ManagerApprovedBy", "Manager Approved By"),
            ("ManagerApprovalDate", "Manager Approval Date"),
            ("ClosureStatus", "Closure Status"),
            ("ClosureDate", "Closure Date"),
            ("ProjectRating", "Project Rating"),
            ("ClientFeedback", "Client Feedback"),
            ("AdditionalField2", "Additional Field2"),
            ("AdditionalField3", "Additional Field3"),
            ("AdditionalDatetime1", "Additional Datetime1"),
            ("AdditionalDatetime2", "Additional Datetime2")
        };

        /// <summary>
        /// Sequence numbers are fixed literals that Blazor's diffing uses to match frames between
        /// renders, so they must stay constant and increasing within each builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The nested fragment writes to its own builder, but its sequence still follows on
            // from the outer ones.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ProjectClosures")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                // The header is rendered by the RenderHeader method, passed as a RenderFragment.
                stack.AddAttribute(7, "ChildContent", (RenderFragment)RenderHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%");
                // oninput fires on each character typed, unlike onchange, which waits for the box
                // to lose focus.
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", 12);
                    row.AddAttribute(17, "ChildContent", (RenderFragment)RenderGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Places two columns that take full width on small screens and half each from medium size
        /// up: the title on the left and the Export and Add buttons aligned to the right.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder header)
        {
            header.OpenComponent<RadzenColumn>(0);
            header.AddAttribute(1, "Size", 12);
            header.AddAttribute(2, "SizeMD", 6);
            header.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddAttribute(5, "Text", "ProjectClosures");
                column.AddAttribute(6, "TextStyle", TextStyle.H3);
                column.AddAttribute(7, "TagName", TagName.H1);
                column.AddAttribute(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            header.CloseComponent();

            header.OpenComponent<RadzenColumn>(9);
            header.AddAttribute(10, "Size", 12);
            header.AddAttribute(11, "SizeMD", 6);
            header.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddAttribute(14, "Orientation", Orientation.Horizontal);
                column.AddAttribute(15, "AlignItems", AlignItems.Center);
                column.AddAttribute(16, "JustifyContent", JustifyContent.End);
                column.AddAttribute(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(19);
                    buttons.AddAttribute(20, "Icon", "get_app");
                    buttons.AddAttribute(21, "Text", "Export");
                    // Clicking an item passes that RadzenSplitButtonItem, whose Value ("xlsx" or
                    // "csv") ExportClick checks.
                    buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(23, "Variant", Variant.Flat);
                    buttons.AddAttribute(24, "Shade", Shade.Lighter);
                    buttons.AddAttribute(25, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(26);
                        items.AddAttribute(27, "Text", "Excel");
                        items.AddAttribute(28, "Value", "xlsx");
                        items.CloseComponent();

                        items.OpenComponent<RadzenSplitButtonItem>(29);
                        items.AddAttribute(30, "Text", "CSV");
                        items.AddAttribute(31, "Value", "csv");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(32);
                    buttons.AddAttribute(33, "Icon", "add_circle_outline");
                    buttons.AddAttribute(34, "Text", "Add");
                    buttons.AddAttribute(35, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(36, "Variant", Variant.Flat);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            header.CloseComponent();
        }

        private void RenderGrid(RenderTreeBuilder content)
        {
            content.OpenComponent<RadzenDataGrid<ProjectClosure>>(0);
            content.AddAttribute(1, "ColumnWidth", "200px");
            content.AddAttribute(2, "AllowFiltering", true);
            content.AddAttribute(3, "AllowPaging", true);
            content.AddAttribute(4, "AllowSorting", true);
            content.AddAttribute(5, "ShowPagingSummary", true);
            content.AddAttribute(6, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Reads projectClosures at render time, so each render passes whatever sequence Search
            // or the initial load last assigned.
            content.AddAttribute(7, "Data", projectClosures);
            // Double-clicking a row opens the edit dialog for that row.
            content.AddAttribute(8, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ProjectClosure>>(this, EditRow));
            content.AddAttribute(9, "Columns", (RenderFragment)(columns =>
            {
                // Every pass reuses sequence numbers 10 to 12, which Blazor allows for frames made
                // by the same loop code, so adding an entry to gridColumns needs no new numbers.
                foreach (var gridColumn in gridColumns)
                {
                    columns.OpenComponent<RadzenDataGridColumn<ProjectClosure>>(10);
                    columns.AddAttribute(11, "Property", gridColumn.Property);
                    columns.AddAttribute(12, "Title", gridColumn.Title);
                    columns.CloseComponent();
                }

                columns.OpenComponent<RadzenDataGridColumn<ProjectClosure>>(13);
                columns.AddAttribute(14, "Filterable", false);
                columns.AddAttribute(15, "Sortable", false);
                columns.AddAttribute(16, "Width", "70px");
                columns.AddAttribute(17, "TextAlign", TextAlign.Center);
                // Builds each row's cell; the lambda captures that row's ProjectClosure for the
                // delete handler.
                columns.AddAttribute(18, "Template", (RenderFragment<ProjectClosure>)(projectClosure => cell =>
                {
                    cell.OpenComponent<RadzenButton>(19);
                    cell.AddAttribute(20, "ButtonStyle", ButtonStyle.Danger);
                    cell.AddAttribute(21, "Icon", "delete");
                    cell.AddAttribute(22, "Size", ButtonSize.Medium);
                    cell.AddAttribute(23, "Shade", Shade.Lighter);
                    cell.AddAttribute(24, "Variant", Variant.Flat);
                    // The handler wraps GridDeleteButtonClick so that the row captured above is
                    // passed along with the mouse event.
                    cell.AddAttribute(25, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, projectClosure)));
                    // Stops the click from bubbling up to the grid row around the delete button.
                    cell.AddEventStopPropagationAttribute(26, "onclick", true);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Stores the rendered grid instance in grid0, which the search, add, delete and export
            // handlers use.
            content.AddComponentReferenceCapture(27, value => grid0 = (RadzenDataGrid<ProjectClosure>)value);
            content.CloseComponent();
        }
    }
}
