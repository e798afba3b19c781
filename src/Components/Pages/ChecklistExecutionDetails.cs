/*
 * Serves a page at /checklist-execution-details that lists checklist execution detail records in a
 * Radzen data grid. The whole render tree is built in code in BuildRenderTree rather than in
 * markup. OnInitializedAsync and Search fetch rows from AOL_MASTER_CHECKLISTService with the same
 * text filter and keep that query in listQuery, which ExportClick later combines with the grid's
 * own filter and sort. The grid reference grid0 is captured while rendering, so the handlers that
 * page, reload or read grid columns need the first render to have completed. Double-clicking a row
 * opens an edit dialog, and each row's delete button asks for confirmation, deletes the record and
 * reloads the grid.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using BriviTro;
using BriviTro.Services;
namespace BriviTro.Components.Pages
{
    /// <summary>
    /// With no policy named, the Authorize attribute applies the default authorization policy,
    /// which requires an authenticated user before the routed page renders.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.RouteAttribute("/checklist-execution-details")]
    public class ChecklistExecutionDetails : ComponentBase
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
        /// Holds the raw text typed into the search box. It starts empty, so the first load runs
        /// the filter with an empty term.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// The query last sent to the service. ExportClick hands it to ListExport.Filter together
        /// with the grid's filter, so exports see the same search term as the grid.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Runs on every input event from the search box. It stores the term, resets paging, then
        /// replaces checklistExecutionDetails with a new service result. The grid rerenders with
        /// the new Data after the handler completes.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Returns to the first page before new rows arrive. For example, on page 4 with 10
            // rows per page, a search that returns 12 rows has only two pages.
            await grid0.GoToPage(0);

            // The filter is a dynamic LINQ string in which @0 is bound to FilterParameters[0], so
            // the term is passed as a parameter rather than spliced into the expression. Expand
            // loads the two navigation properties that the dotted grid columns read. The
            // assignment inside the argument also updates listQuery.
            checklistExecutionDetails = await AOL_MASTER_CHECKLISTService.GetChecklistExecutionDetails(listQuery = new Query
            {
                Filter = $@"i => i.Observation.Contains(@0) || i.Remarks.Contains(@0) || i.Completed.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistExecution,ChecklistItemMaster"
            });
        }
        /// <summary>
        /// The rows bound to the grid's Data attribute. It is null until OnInitializedAsync's fetch
        /// completes.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail> checklistExecutionDetails;

        /// <summary>
        /// Set by the reference capture in BuildGrid and null before the first render.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail> grid0;
        /// <summary>
        /// Loads the initial rows with the same filter, parameter and expansions that Search uses,
        /// and records that query in listQuery.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            checklistExecutionDetails = await AOL_MASTER_CHECKLISTService.GetChecklistExecutionDetails(listQuery = new Query
            {
                Filter = $@"i => i.Observation.Contains(@0) || i.Remarks.Contains(@0) || i.Completed.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistExecution,ChecklistItemMaster"
            });
        }

        /// <summary>
        /// Waits until the add dialog closes, then reloads the grid so that a newly added record
        /// can appear.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChecklistExecutionDetail>("Add ChecklistExecutionDetail", null,
                                new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Opens the edit dialog for the double-clicked row and passes only its DetailId as the
        /// DetailId parameter.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(Radzen.DataGridRowMouseEventArgs<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail> args)
        {
            await DialogService.OpenAsync<EditChecklistExecutionDetail>("Edit ChecklistExecutionDetail", new Dictionary<string, object> { {"DetailId", args.Data.DetailId} },
            new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail checklistExecutionDetail)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing with true treats a dismissed dialog
                // the same as a refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm") == true)
                {
                    var aOL_MASTER_CHECKLISTServiceDeleteChecklistExecutionDetailResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistExecutionDetail(checklistExecutionDetail.DetailId);
                    // The grid is reloaded only when the service returns a non-null result.
                    if (aOL_MASTER_CHECKLISTServiceDeleteChecklistExecutionDetailResult != null)
                    {
                        
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception aOL_MASTER_CHECKLISTServiceDeleteChecklistExecutionDetailException)
            {
                // Any exception from the confirm, delete or reload ends here, and the user sees
                // only a generic message without the exception details.
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error,Summary = $"Error", Detail = $"Unable to delete ChecklistExecutionDetail" });
            }
        }

        /// <summary>
        /// Receives the chosen split-button item. A null argument, which comes from clicking the
        /// main part of the button, takes the Excel path. Select lists only the visible columns
        /// that have a Property, so the delete column is left out. A dotted path is aliased without
        /// its dots, for example ChecklistExecution.ExecutionNumber becomes
        /// ChecklistExecution.ExecutionNumber as ChecklistExecutionExecutionNumber.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistExecutionDetailsToCSV(new Query
                {
                Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                OrderBy = $@"{grid0.Query.OrderBy}",
                Expand = "ChecklistExecution,ChecklistItemMaster",
                Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? $"{c.Property} as {c.Property.Replace(".", "")}" : c.Property))
                }, "ChecklistExecutionDetails");
            }

            // The two checks are independent, but a csv value can never match this condition, so
            // each click produces at most one export.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistExecutionDetailsToExcel(new Query
                {
                Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                OrderBy = $@"{grid0.Query.OrderBy}",
                Expand = "ChecklistExecution,ChecklistItemMaster",
                Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? $"{c.Property} as {c.Property.Replace(".", "")}" : c.Property))
                }, "ChecklistExecutionDetails");
            }
        }

        /// <summary>
        /// Defines the data columns in display order as pairs of a bound property path and a header
        /// title. The dotted paths depend on the Expand lists used by the queries.
        /// </summary>
        private static readonly (string Property, string Title)[] gridColumns = new[]
        {
            ("DetailId", "Detail Id"),
            ("ChecklistExecution.ExecutionNumber", "Checklist Execution"),
            ("ChecklistItemMaster.CheckPoints", "Checklist Item Master"),
            ("Observation", "Observation"),
            ("Remarks", "Remarks"),
            ("Completed", "Completed"),
            ("CreatedDate", "Created Date"),
            ("ExtraText1", "Extra Text1"),
            ("ExtraText2", "Extra Text2"),
            ("ExtraText3", "Extra Text3"),
            ("ExtraText4", "Extra Text4"),
            ("ExtraDate1", "Extra Date1"),
            ("ExtraDate2", "Extra Date2"),
            ("ExtraDate3", "Extra Date3"),
            ("ExtraDate4", "Extra Date4")
        };

        /// <summary>
        /// Produces a page title and a vertical stack that holds the header row, the search box and
        /// a full-width row containing the grid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "ChecklistExecutionDetails")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                BuildHeaderRow(stackBuilder);

                stackBuilder.OpenComponent<RadzenTextBox>(5);
                stackBuilder.AddAttribute(6, "Placeholder", "Search ...");
                stackBuilder.AddAttribute(7, "Style", "display: block; width: 100%; border-radius: 20px");
                // oninput fires on every keystroke, and each one calls Search, which means one
                // service query per keystroke.
                stackBuilder.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stackBuilder.AddAttribute(9, "aria-label", "Search by all string columns");
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenRow>(10);
                stackBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenColumn>(12);
                    rowBuilder.AddAttribute(13, "SizeMD", (int?)12);
                    // BuildGrid is passed as a method group that converts to a RenderFragment, so
                    // it renders inside this column's own builder.
                    rowBuilder.AddAttribute(14, "ChildContent", (RenderFragment)BuildGrid);
                    rowBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the heading in one half of the row and the Export and Add buttons in the other
        /// half. Size 12 with SizeMD 6 stacks the two halves on small screens and places them side
        /// by side from medium width up.
        /// </summary>
        private void BuildHeaderRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<RadzenColumn>(3);
                rowBuilder.AddAttribute(4, "Size", (int?)12);
                rowBuilder.AddAttribute(5, "SizeMD", (int?)6);
                rowBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenText>(7);
                    columnBuilder.AddAttribute(8, "Text", "Checklist Execution List");
                    columnBuilder.AddAttribute(9, "TextStyle", TextStyle.H5);
                    columnBuilder.AddAttribute(10, "TagName", TagName.H1);
                    columnBuilder.AddAttribute(11, "Style", "margin: 0");
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<RadzenColumn>(12);
                rowBuilder.AddAttribute(13, "Size", (int?)12);
                rowBuilder.AddAttribute(14, "SizeMD", (int?)6);
                rowBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenStack>(16);
                    columnBuilder.AddAttribute(17, "Orientation", Orientation.Horizontal);
                    columnBuilder.AddAttribute(18, "AlignItems", AlignItems.Center);
                    columnBuilder.AddAttribute(19, "JustifyContent", JustifyContent.End);
                    columnBuilder.AddAttribute(20, "Gap", "0.5rem");
                    // Visible false keeps this stack, and with it the Export and Add buttons, out
                    // of the rendered output.
                    columnBuilder.AddAttribute(21, "Visible", false);
                    columnBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<RadzenSplitButton>(23);
                        buttonsBuilder.AddAttribute(24, "Icon", "get_app");
                        buttonsBuilder.AddAttribute(25, "Text", "Export");
                        // Each item's Value, xlsx or csv, is what ExportClick compares against to
                        // choose the export format.
                        buttonsBuilder.AddAttribute(26, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                        buttonsBuilder.AddAttribute(27, "Variant", Variant.Flat);
                        buttonsBuilder.AddAttribute(28, "Shade", Shade.Lighter);
                        buttonsBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(itemsBuilder =>
                        {
                            itemsBuilder.OpenComponent<RadzenSplitButtonItem>(30);
                            itemsBuilder.AddAttribute(31, "Text", "Excel");
                            itemsBuilder.AddAttribute(32, "Value", "xlsx");
                            itemsBuilder.CloseComponent();

                            itemsBuilder.OpenComponent<RadzenSplitButtonItem>(33);
                            itemsBuilder.AddAttribute(34, "Text", "CSV");
                            itemsBuilder.AddAttribute(35, "Value", "csv");
                            itemsBuilder.CloseComponent();
                        }));
                        buttonsBuilder.CloseComponent();

                        buttonsBuilder.OpenComponent<RadzenButton>(36);
                        buttonsBuilder.AddAttribute(37, "Icon", "add_circle_outline");
                        buttonsBuilder.AddAttribute(38, "Text", "Add");
                        buttonsBuilder.AddAttribute(39, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                        buttonsBuilder.AddAttribute(40, "Variant", Variant.Flat);
                        buttonsBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the data grid with filtering, sorting and paging enabled. Page sizes of 5, 10,
        /// 20 or 30 rows are offered.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<ChecklistExecutionDetail>>(0);
            builder.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddAttribute(2, "ColumnWidth", "200px");
            builder.AddAttribute(3, "AllowFiltering", true);
            builder.AddAttribute(4, "AllowPaging", true);
            builder.AddAttribute(5, "AllowSorting", true);
            builder.AddAttribute(6, "ShowPagingSummary", true);
            builder.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            builder.AddAttribute(8, "Data", checklistExecutionDetails);
            builder.AddAttribute(9, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ChecklistExecutionDetail>>(this, EditRow));
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildGridColumns);
            // Stores the rendered grid instance in grid0. Search, AddButtonClick,
            // GridDeleteButtonClick and ExportClick all call into this instance.
            builder.AddComponentReferenceCapture(11, value => grid0 = (RadzenDataGrid<ChecklistExecutionDetail>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one bound column per gridColumns entry, then a final column that is not filterable
        /// or sortable and holds a delete button for each row.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            // The loop reuses sequence numbers 0 to 2 for every column. This is valid because
            // Blazor sequence numbers identify the position in code, not each individual instance.
            foreach (var column in gridColumns)
            {
                builder.OpenComponent<RadzenDataGridColumn<ChecklistExecutionDetail>>(0);
                builder.AddAttribute(1, "Property", column.Property);
                builder.AddAttribute(2, "Title", column.Title);
                builder.CloseComponent();
            }

            builder.OpenComponent<RadzenDataGridColumn<ChecklistExecutionDetail>>(3);
            builder.AddAttribute(4, "Filterable", false);
            builder.AddAttribute(5, "Sortable", false);
            builder.AddAttribute(6, "Width", "70px");
            builder.AddAttribute(7, "TextAlign", TextAlign.Center);
            builder.AddAttribute(8, "Template", (RenderFragment<ChecklistExecutionDetail>)(checklistExecutionDetail => templateBuilder =>
            {
                templateBuilder.OpenComponent<RadzenButton>(9);
                templateBuilder.AddAttribute(10, "ButtonStyle", ButtonStyle.Danger);
                templateBuilder.AddAttribute(11, "Icon", "delete");
                templateBuilder.AddAttribute(12, "Size", ButtonSize.Medium);
                templateBuilder.AddAttribute(13, "Shade", Shade.Lighter);
                templateBuilder.AddAttribute(14, "Variant", Variant.Flat);
                // The lambda captures the row item, so each button deletes the record it is
                // rendered beside.
                templateBuilder.AddAttribute(15, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, checklistExecutionDetail)));
                // Stops the click from bubbling up to the grid row that contains the button.
                templateBuilder.AddEventStopPropagationAttribute(16, "onclick", true);
                templateBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
