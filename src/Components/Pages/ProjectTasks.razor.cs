/*
 * Serves the /project-tasks page, where authorized users browse, search, add, edit, delete, view
 * and export project task rows from AOL_ProjectService. OnInitializedAsync loads the rows once
 * with an empty search term. Search reloads them into the same projectTasks field each time the
 * search box changes, and the grid reads that field as its Data on every render. Add, edit and
 * view go through Radzen dialogs or navigation to other pages, while delete and export call the
 * service directly. The markup is built by hand in BuildRenderTree, which also captures the grid
 * into grid0, so every handler that touches grid0 depends on the first render having completed.
 */
using System.Linq.Expressions;
using System.Security.Claims;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using BriviTro.Data;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The page is declared with attributes instead of Razor directives, so the route and the
    /// authorization requirement both live here.
    /// </summary>
    [Authorize]
    [Route("/project-tasks")]
    public class ProjectTasks : ComponentBase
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
        /// The only data source on the page: loading, deleting and both exports all go through this
        /// service.
        /// </summary>
        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Holds the current search term. It starts empty, and OnInitializedAsync sends that empty
        /// value as the filter parameter on the first load.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs for each input event on the search box, so every keystroke triggers a fresh query
        /// with the box's full current text.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string instead of passing
            // null as the filter parameter.
            search = $"{args.Value}";

            // Moves the grid back to its first page before the narrower result set arrives, so the
            // user is not left on a page number beyond the new page count. This needs grid0, which
            // is only set once the grid has rendered.
            await grid0.GoToPage(0);

            // The filter is a lambda written as a string, with @0 bound to the first
            // FilterParameters entry. Every listed field is OR-ed together, so a row matches if
            // any of them contains the term. The list includes fields whose columns are hidden,
            // such as Supervisor, IssueLog or AdditionalField3, so a row can match on text the
            // user cannot see. The result replaces projectTasks, and the re-render after this
            // handler passes it to the grid.
            projectTasks = await AOL_ProjectService.GetProjectTasks(new Query { Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.TaskName.Contains(@0) || i.WorkType.Contains(@0) || i.AssignedTo.Contains(@0) || i.Supervisor.Contains(@0) || i.DependencyTask.Contains(@0) || i.MilestoneFlag.Contains(@0) || i.TaskSequence.Contains(@0) || i.Status.Contains(@0) || i.DelayReason.Contains(@0) || i.IssueLog.Contains(@0) || i.AdditionalField2.Contains(@0) || i.AdditionalField3.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// The grid's Data. Search and OnInitializedAsync replace it, and BuildRenderTree hands it
        /// to the grid on every render.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Project.ProjectTask> projectTasks;

        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree. It stays null until the
        /// first render, and nothing in OnInitializedAsync uses it.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectTask> grid0;

        protected override async Task OnInitializedAsync()
        {
                        // Uses the same filter text as Search with the initial empty term.
                        // string.Contains with an empty string is true for any non-null string, so
                        // for example a row whose ProjectId is "P-7" already matches on that field
                        // alone.
                        projectTasks = await AOL_ProjectService.GetProjectTasks(new Query { Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.TaskName.Contains(@0) || i.WorkType.Contains(@0) || i.AssignedTo.Contains(@0) || i.Supervisor.Contains(@0) || i.DependencyTask.Contains(@0) || i.MilestoneFlag.Contains(@0) || i.TaskSequence.Contains(@0) || i.Status.Contains(@0) || i.DelayReason.Contains(@0) || i.IssueLog.Contains(@0) || i.AdditionalField2.Contains(@0) || i.AdditionalField3.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// OpenAsync completes only when the dialog closes, so the grid reload below waits until
        /// the add form has been dismissed.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddProjectTask>("Add Project Task", null, new DialogOptions 
			{
				Width = "1080px",
				Height = "720px",
				Resizable = true,
				Draggable = true,
				Style = "overflow:auto;"
			});

            // Refreshes the grid from its current Data. projectTasks itself is not re-queried
            // here.
            await grid0.Reload();
        }

        /// <summary>
        /// Leaves this page for the single-task view, using the row's Id as the route segment. The
        /// example below shows how the URL is built.
        /// </summary>
        protected void ReportButtonClick(BriviTro.Models.AOL_Project.ProjectTask projectTask)
        {
            // For example, a row with Id 42 navigates to /project-task-view/42.
            NavigationManager.NavigateTo($"/project-task-view/{projectTask.Id}");
        }

        /// <summary>
        /// Bound to the grid's RowDoubleClick. It opens the edit dialog for the double-clicked row,
        /// passing only its Id, so EditProjectTask is handed the key rather than the row object.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectTask> args)
        {
            // The dialog receives a parameter named "Id". That name must match a parameter on
            // EditProjectTask for the value to arrive. No grid reload follows once this dialog
            // closes.
            await DialogService.OpenAsync<EditProjectTask>("Edit Project Task", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions 
			{
				Width = "1080px",
				Height = "720px",
				Resizable = false,
				Draggable = false,
			});
        }
        /// <summary>
        /// Deletes one row after confirmation. Every exception from the confirm dialog, the service
        /// call or the reload ends in the same generic error notification, and the exception
        /// details are discarded.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Project.ProjectTask projectTask)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing with true treats both a "No" and a
                // dismissed dialog (null) as a refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    // A null result is read as "nothing deleted": the grid is then left as it is
                    // and no message is shown.
                    var deleteResult = await AOL_ProjectService.DeleteProjectTask(id:projectTask.Id);

                    if (deleteResult != null)
                    {
                        // Refreshes the grid from its bound Data after a successful delete.
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete ProjectTask",
                });
            }
        }

        /// <summary>
        /// Sends the grid's current filter, sort order and visible columns to the service for
        /// export. The two checks are separate ifs: "csv" triggers only the CSV export, and "xlsx"
        /// or a null item triggers only the Excel export.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // The null-conditional keeps a null item from throwing here, so that case falls
            // through to the Excel branch.
            if (args?.Value == "csv")
            {
                // An empty grid filter becomes the expression "true", so the export covers all
                // rows. Select is built from columns that are both visible and have a Property, so
                // the hidden Id column and the two button columns drop out. A nested path such as
                // "A.B" would become "A.B as AB", giving the output column a name without a dot.
                // As declared here, the Select is the 13 visible data columns, from ProjectId to
                // DelayReason.
                await AOL_ProjectService.ExportProjectTasksToCSV(new Query 
{ 
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", 
    OrderBy = $"{grid0.Query.OrderBy}", 
    Expand = "",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ProjectTasks");
            }

            // A null item is treated as an Excel request, alongside an explicit "xlsx" value. The
            // query below is built the same way as the CSV one.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_ProjectService.ExportProjectTasksToExcel(new Query 
{ 
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", 
    OrderBy = $"{grid0.Query.OrderBy}", 
    Expand = "",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ProjectTasks");
            }
        }

        /// <summary>
        /// Builds the page markup by hand. Each sequence number is fixed to one source position so
        /// Blazor's diff can match elements between renders; the numbers run from 0 to 205 across
        /// the nested fragments. Adding or moving an element means keeping these numbers unique and
        /// in increasing order along the code.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sets the browser tab title through PageTitle. Its child fragment starts at sequence
            // 2, continuing the outer numbering.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ProjectTasks")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            // Outer vertical stack that holds, in order, the header row, the search box and the
            // grid row.
            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<RadzenRow>(6);
                // Header row with two halves, each 12 of 12 columns wide on small screens and 6 of
                // 12 from the MD breakpoint up: the title on the left, the buttons on the right.
                page.AddComponentParameter(7, "AlignItems", AlignItems.Center);
                page.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(9);
                    header.AddComponentParameter(10, "Size", (int?)12);
                    header.AddComponentParameter(11, "SizeMD", (int?)6);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddComponentParameter(14, "Text", "Project Daily Tasks");
                        titleColumn.AddComponentParameter(15, "TextStyle", TextStyle.H5);
                        // Renders as an h1 element but uses the H5 text style, so the heading
                        // keeps its document level while looking smaller.
                        titleColumn.AddComponentParameter(16, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(17, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                    header.AddMarkupContent(18, "\r\n        ");
                    header.OpenComponent<RadzenColumn>(19);
                    header.AddComponentParameter(20, "Size", (int?)12);
                    header.AddComponentParameter(21, "SizeMD", (int?)6);
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                        // Pushes the export and add buttons to the right end of the header column.
                        buttonColumn.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddComponentParameter(30, "Icon", "get_app");
                            buttons.AddComponentParameter(31, "Text", "Export");
                            // Clicking an item passes that RadzenSplitButtonItem to ExportClick,
                            // whose Value ("xlsx" or "csv" below) selects the export branch.
                            buttons.AddComponentParameter(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(34, "Shade", Shade.Lighter);
                            // Visible is false, so the export split button and its items are not
                            // shown on the page.
                            buttons.AddComponentParameter(35, "Visible", false);
                            buttons.AddAttribute(36, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddComponentParameter(38, "Text", "Excel");
                                items.AddComponentParameter(39, "Value", "xlsx");
                                items.CloseComponent();
                                items.AddMarkupContent(40, "\r\n                    ");
                                items.OpenComponent<RadzenSplitButtonItem>(41);
                                items.AddComponentParameter(42, "Text", "CSV");
                                items.AddComponentParameter(43, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();
                            buttons.AddMarkupContent(44, "\r\n                ");
                            buttons.OpenComponent<RadzenButton>(45);
                            buttons.AddComponentParameter(46, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(47, "Text", "Add");
                            // Binds the Add button to AddButtonClick, which reloads the grid after
                            // the dialog closes.
                            buttons.AddComponentParameter(48, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddComponentParameter(49, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                page.CloseComponent();
                page.AddMarkupContent(50, "\r\n    ");
                page.OpenComponent<RadzenTextBox>(51);
                page.AddComponentParameter(52, "Placeholder", "Search ...");
                page.AddComponentParameter(53, "Style", "display: block; width: 100%; border-radius: 20px");
                // oninput is passed through to the input element, so Search runs on each input
                // event rather than only when the box loses focus.
                page.AddComponentParameter(54, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddComponentParameter(55, "aria-label", "Search by all string columns");
                page.CloseComponent();
                page.AddMarkupContent(56, "\r\n    ");
                page.OpenComponent<RadzenRow>(57);
                page.AddAttribute(58, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(59);
                    gridRow.AddComponentParameter(60, "SizeMD", (int?)12);
                    gridRow.AddAttribute(61, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        // The grid's filtering, sorting and paging act on the rows held in
                        // projectTasks. Its Query is what ExportClick reads for the filter and
                        // order of the export.
                        gridColumn.OpenComponent<RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectTask>>(62);
                        gridColumn.AddComponentParameter(63, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddComponentParameter(64, "ColumnWidth", "200px");
                        gridColumn.AddComponentParameter(65, "AllowFiltering", true);
                        gridColumn.AddComponentParameter(66, "AllowPaging", true);
                        gridColumn.AddComponentParameter(67, "AllowSorting", true);
                        gridColumn.AddComponentParameter(68, "ShowPagingSummary", true);
                        // Page sizes the user can choose from.
                        gridColumn.AddComponentParameter(69, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Rebound on every render, so a new projectTasks value reaches the grid
                        // once the component re-renders.
                        gridColumn.AddComponentParameter(70, "Data", projectTasks);
                        // Row double-click opens the edit dialog through EditRow.
                        gridColumn.AddComponentParameter(71, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectTask>>(this, EditRow));
                        gridColumn.AddAttribute(72, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(73);
                            columns.AddComponentParameter(74, "Title", "View/Print");
                            columns.AddComponentParameter(75, "Filterable", false);
                            columns.AddComponentParameter(76, "Sortable", false);
                            columns.AddComponentParameter(77, "Width", "100px");
                            columns.AddComponentParameter(78, "TextAlign", TextAlign.Center);
                            // The template is called once per row, and the lambda captures that
                            // row's projectTask so the button acts on its own row.
                            columns.AddAttribute(79, "Template", (RenderFragment<BriviTro.Models.AOL_Project.ProjectTask>)(projectTask => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(80);
                                cell.AddComponentParameter(81, "ButtonStyle", ButtonStyle.Primary);
                                cell.AddComponentParameter(82, "Icon", "print");
                                cell.AddComponentParameter(83, "Size", ButtonSize.Medium);
                                cell.AddComponentParameter(84, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(85, "Variant", Variant.Flat);
                                // Ignores the mouse arguments and navigates for the captured row.
                                cell.AddComponentParameter(86, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => ReportButtonClick(projectTask)));
                                // Stops the click from bubbling to the row's handlers, so the
                                // button acts alone.
                                cell.AddEventStopPropagationAttribute(87, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                            columns.AddMarkupContent(88, "\r\n\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(89);
                            // Hidden, but kept as a column. Because it is hidden, GetVisible
                            // returns false for it and ExportClick leaves it out of the export
                            // Select.
                            columns.AddComponentParameter(90, "Property", "Id");
                            columns.AddComponentParameter(91, "Title", "Id");
                            columns.AddComponentParameter(92, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(93, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(94);
                            columns.AddComponentParameter(95, "Property", "ProjectId");
                            columns.AddComponentParameter(96, "Title", "Project Id");
                            columns.CloseComponent();
                            columns.AddMarkupContent(97, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(98);
                            columns.AddComponentParameter(99, "Property", "ProjectTitle");
                            columns.AddComponentParameter(100, "Title", "Project Title");
                            columns.CloseComponent();
                            columns.AddMarkupContent(101, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(102);
                            columns.AddComponentParameter(103, "Property", "TaskName");
                            columns.AddComponentParameter(104, "Title", "Task Name");
                            columns.CloseComponent();
                            columns.AddMarkupContent(105, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(106);
                            columns.AddComponentParameter(107, "Property", "WorkType");
                            columns.AddComponentParameter(108, "Title", "Work Type");
                            columns.CloseComponent();
                            columns.AddMarkupContent(109, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(110);
                            columns.AddComponentParameter(111, "Property", "AssignedTo");
                            columns.AddComponentParameter(112, "Title", "Assigned To");
                            columns.CloseComponent();
                            columns.AddMarkupContent(113, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(114);
                            columns.AddComponentParameter(115, "Property", "Supervisor");
                            columns.AddComponentParameter(116, "Title", "Supervisor");
                            // Hidden columns like this one are still part of the Search filter, so
                            // a search can match a row on a value that is not shown.
                            columns.AddComponentParameter(117, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(118, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(119);
                            columns.AddComponentParameter(120, "Property", "DependencyTask");
                            columns.AddComponentParameter(121, "Title", "Dependency Task");
                            columns.AddComponentParameter(122, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(123, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(124);
                            columns.AddComponentParameter(125, "Property", "MilestoneFlag");
                            columns.AddComponentParameter(126, "Title", "Milestone Flag");
                            columns.AddComponentParameter(127, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(128, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(129);
                            columns.AddComponentParameter(130, "Property", "TaskSequence");
                            columns.AddComponentParameter(131, "Title", "Task Sequence");
                            columns.AddComponentParameter(132, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(133, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(134);
                            // The date and number columns from here on are not part of the Search
                            // filter, which covers only the string fields it lists.
                            columns.AddComponentParameter(135, "Property", "StartDate");
                            columns.AddComponentParameter(136, "Title", "Start Date");
                            columns.CloseComponent();
                            columns.AddMarkupContent(137, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(138);
                            columns.AddComponentParameter(139, "Property", "DueDate");
                            columns.AddComponentParameter(140, "Title", "Due Date");
                            columns.CloseComponent();
                            columns.AddMarkupContent(141, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(142);
                            columns.AddComponentParameter(143, "Property", "ActualEndDate");
                            columns.AddComponentParameter(144, "Title", "Actual End Date");
                            columns.CloseComponent();
                            columns.AddMarkupContent(145, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(146);
                            columns.AddComponentParameter(147, "Property", "EstimatedHours");
                            columns.AddComponentParameter(148, "Title", "Estimated Hours");
                            columns.CloseComponent();
                            columns.AddMarkupContent(149, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(150);
                            columns.AddComponentParameter(151, "Property", "ActualHours");
                            columns.AddComponentParameter(152, "Title", "Actual Hours");
                            columns.CloseComponent();
                            columns.AddMarkupContent(153, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(154);
                            columns.AddComponentParameter(155, "Property", "Status");
                            columns.AddComponentParameter(156, "Title", "Status");
                            columns.CloseComponent();
                            columns.AddMarkupContent(157, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(158);
                            columns.AddComponentParameter(159, "Property", "CompletionPercentage");
                            columns.AddComponentParameter(160, "Title", "Completion Percentage");
                            columns.CloseComponent();
                            columns.AddMarkupContent(161, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(162);
                            columns.AddComponentParameter(163, "Property", "DelayReason");
                            columns.AddComponentParameter(164, "Title", "Delay Reason");
                            columns.CloseComponent();
                            columns.AddMarkupContent(165, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(166);
                            columns.AddComponentParameter(167, "Property", "IssueLog");
                            columns.AddComponentParameter(168, "Title", "Issue Log");
                            columns.AddComponentParameter(169, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(170, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(171);
                            columns.AddComponentParameter(172, "Property", "AdditionalField2");
                            columns.AddComponentParameter(173, "Title", "Additional Field2");
                            columns.AddComponentParameter(174, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(175, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(176);
                            columns.AddComponentParameter(177, "Property", "AdditionalField3");
                            columns.AddComponentParameter(178, "Title", "Additional Field3");
                            columns.AddComponentParameter(179, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(180, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(181);
                            columns.AddComponentParameter(182, "Property", "AdditionalDatetime1");
                            columns.AddComponentParameter(183, "Title", "Additional Datetime1");
                            columns.AddComponentParameter(184, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(185, "\r\n                ");
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(186);
                            columns.AddComponentParameter(187, "Property", "AdditionalDatetime2");
                            columns.AddComponentParameter(188, "Title", "Additional Datetime2");
                            columns.AddComponentParameter(189, "Visible", false);
                            columns.CloseComponent();
                            columns.AddMarkupContent(190, "\r\n                ");
                            // Delete column with no Property or Title. Without a Property it is
                            // skipped by the export Select.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Project.ProjectTask>>(191);
                            columns.AddComponentParameter(192, "Filterable", false);
                            columns.AddComponentParameter(193, "Sortable", false);
                            columns.AddComponentParameter(194, "Width", "70px");
                            columns.AddComponentParameter(195, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(196, "Template", (RenderFragment<BriviTro.Models.AOL_Project.ProjectTask>)(projectTask => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(197);
                                cell.AddComponentParameter(198, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddComponentParameter(199, "Icon", "delete");
                                cell.AddComponentParameter(200, "Size", ButtonSize.Medium);
                                cell.AddComponentParameter(201, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(202, "Variant", Variant.Flat);
                                // Passes the row captured by the template to
                                // GridDeleteButtonClick, which asks for confirmation before
                                // deleting.
                                cell.AddComponentParameter(203, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => GridDeleteButtonClick(args, projectTask)));
                                // Stops the click from reaching the row's handlers, as on the
                                // View/Print button.
                                cell.AddEventStopPropagationAttribute(204, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid in grid0 once it has rendered. Search,
                        // AddButtonClick, GridDeleteButtonClick and ExportClick all read grid0 and
                        // depend on this capture.
                        gridColumn.AddComponentReferenceCapture(205, value => grid0 = (RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectTask>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
