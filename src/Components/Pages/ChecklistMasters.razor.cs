/*
 * Shows checklist master records in a Radzen data grid on the authenticated page at
 * /checklist-masters, with a search box, add and export buttons and a delete button on each row.
 * Records are loaded once in OnInitializedAsync and again on each keystroke in the search box.
 * Each load goes through the checklist service with one filter that looks for the text in fourteen
 * string columns. The result is held in checklistMasters, which each render passes to the grid as
 * its Data. The grid is captured into grid0 while rendering, so the handlers that page it, reload
 * it or read its query depend on a first render having happened. Add and edit open modal dialogs,
 * and export builds a service query from the grid's current filter, sort order and visible
 * columns.
 */
using BriviTro.Components;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The page can be reached only by an authenticated user, at the route given in the next
    /// attribute.
    /// </summary>
    [Authorize]
    [Route("/checklist-masters")]

    public class ChecklistMasters : ComponentBase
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
        /// Stays null until OnInitializedAsync finishes, so the grid's first render may receive no
        /// data.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster> checklistMasters;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree and null before the first render. Every
        /// handler that uses it is triggered by a control that first appears in that render.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster> grid0;

        /// <summary>
        /// Starts empty, so the first load is not narrowed by any search text.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on every input event of the search box, so each keystroke starts a new query.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null value into an empty string, so the filter parameter is
            // never null.
            search = $"{args.Value}";

            // Goes back to the first page before the smaller result arrives; otherwise the grid
            // could stay on a page past the end of the filtered rows.
            await grid0.GoToPage(0);

            // The same text, passed as parameter @0, is tested against each string column with
            // Contains; a row matches if any column holds it. For example, the text "QA" matches a
            // row whose Department is "QA Lab" even when no other column contains it.
            checklistMasters = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(new Query { Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistName.Contains(@0) || i.ChecklistType.Contains(@0) || i.Frequency.Contains(@0) || i.Sopnumber.Contains(@0) || i.Department.Contains(@0) || i.VersionNo.Contains(@0) || i.Status.Contains(@0) || i.CreatedBy.Contains(@0) || i.ModifiedBy.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Uses the same filter as Search with the empty starting text; string Contains of an empty
        /// string is true for any non-null value.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            checklistMasters = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(new Query { Filter = $@"i => i.ChecklistNumber.Contains(@0) || i.ChecklistName.Contains(@0) || i.ChecklistType.Contains(@0) || i.Frequency.Contains(@0) || i.Sopnumber.Contains(@0) || i.Department.Contains(@0) || i.VersionNo.Contains(@0) || i.Status.Contains(@0) || i.CreatedBy.Contains(@0) || i.ModifiedBy.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// OpenAsync completes only when the dialog closes, so the grid reloads after the add
        /// dialog has finished.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChecklistMaster>("Add ChecklistMaster", null, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Runs on a row double-click and passes the row's key as the dialog parameter
        /// "ChecklistId"; the edit dialog must declare a parameter of that name. Nothing is
        /// reloaded when the dialog closes.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster> args)
        {
            await DialogService.OpenAsync<EditChecklistMaster>("Edit ChecklistMaster", new Dictionary<string, object> { {"ChecklistId", args.Data.ChecklistId} }, new DialogOptions() { Resizable = false, Draggable = false });

        }

        /// <summary>
        /// The row arrives through a lambda created for each row in the grid's template, so each
        /// delete button carries its own record.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster checklistMaster)
        {
            try
            {
                // Confirm can give null when the dialog is dismissed; comparing with true treats
                // that like No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistMaster(id:checklistMaster.ChecklistId);
                    // The grid is reloaded only when the service gives back a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Catches failures from the confirm dialog, the delete and the reload alike, and
                // shows one generic error notification instead of letting the exception escape the
                // event handler.
                NotificationService.Notify(new NotificationMessage{Severity = NotificationSeverity.Error,Summary = $"Error",Detail = $"Unable to delete ChecklistMaster"});
            }
        }

        /// <summary>
        /// Gives at most one export per call: "csv" goes to CSV, while "xlsx" or a null item goes
        /// to Excel. Any other value exports nothing.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(RadzenSplitButtonItem args)
        {
            // The null-conditional keeps a null item from throwing here; the Excel branch below
            // handles null.
            if (args?.Value == "csv")
            {
                // An empty grid filter becomes the expression "true", which matches all rows.
                // Select lists only visible columns that have a Property, so the hidden ExtraText
                // and ExtraDate columns are left out until shown. A dotted property such as
                // "Dept.Name" becomes "Dept.Name as DeptName" to give the export a flat field
                // name.
                await AOL_MASTER_CHECKLISTService.ExportChecklistMastersToCSV(new Query 
{ 
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", 
    OrderBy = $@"{grid0.Query.OrderBy}", 
    Expand = "", 
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ChecklistMasters");
            }

            // Covers the null item as well as "xlsx", so Excel is the default export.
            if (args == null || args.Value == "xlsx")
            {
                // Builds the same query as the CSV branch, so both formats hold the same rows,
                // order and columns.
                await AOL_MASTER_CHECKLISTService.ExportChecklistMastersToExcel(new Query 
{ 
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", 
    OrderBy = $@"{grid0.Query.OrderBy}", 
    Expand = "", 
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ChecklistMasters");
            }
        }

        /// <summary>
        /// The tree is built by hand, so each sequence number is a constant tied to its source
        /// position; Blazor compares those numbers between renders to find what changed. Numbers
        /// here run 0 to 81 without repeats, even across the nested RenderFragment lambdas.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the document title through the PageTitle component.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ChecklistMasters")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    headerRow.AddAttribute(9, "Size", (int?)12);
                    headerRow.AddAttribute(10, "SizeMD", (int?)6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "Checklist Masters");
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
                            // The Visible attribute below is false, so the split button and its
                            // two items render hidden.
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddAttribute(28, "Icon", "get_app");
                            buttons.AddAttribute(29, "Text", "Export");
                            // Sends the chosen item, with its Value of "xlsx" or "csv", to
                            // ExportClick.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "Visible", false);
                            buttons.AddAttribute(34, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(35);
                                items.AddAttribute(36, "Text", "Excel");
                                items.AddAttribute(37, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(38);
                                items.AddAttribute(39, "Text", "CSV");
                                items.AddAttribute(40, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(41);
                            buttons.AddAttribute(42, "Icon", "add_circle_outline");
                            buttons.AddAttribute(43, "Text", "Add");
                            buttons.AddAttribute(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(45, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                // Wired to oninput rather than change, so filtering follows typing without waiting
                // for the box to lose focus.
                stack.OpenComponent<RadzenTextBox>(46);
                stack.AddAttribute(47, "Placeholder", "Search ...");
                stack.AddAttribute(48, "Style", "display: block; width: 100%; border-radius: 20px");
                stack.AddAttribute(49, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(50, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(51);
                stack.AddAttribute(52, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(53);
                    gridRow.AddAttribute(54, "SizeMD", (int?)12);
                    gridRow.AddAttribute(55, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        // Filtering, sorting and paging are enabled on the grid; columns are 200px
                        // wide unless a column sets its own Width.
                        gridColumn.OpenComponent<RadzenDataGrid<ChecklistMaster>>(56);
                        gridColumn.AddAttribute(57, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(58, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(59, "AllowFiltering", true);
                        gridColumn.AddAttribute(60, "AllowPaging", true);
                        gridColumn.AddAttribute(61, "AllowSorting", true);
                        gridColumn.AddAttribute(62, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(63, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Passes the field's current value on each render, so a new assignment in
                        // Search reaches the grid when the component re-renders after the handler.
                        gridColumn.AddAttribute(64, "Data", checklistMasters);
                        gridColumn.AddAttribute(65, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ChecklistMaster>>(this, EditRow));
                        gridColumn.AddAttribute(66, "Columns", (RenderFragment)(columns =>
                        {
                            // Columns appear in the order of these calls; the Property names must
                            // match ChecklistMaster members, and the export's Select clause uses
                            // them too.
                            AddColumn(columns, "ChecklistId", "Checklist Id");
                            AddColumn(columns, "ChecklistNumber", "Checklist Number");
                            AddColumn(columns, "ChecklistName", "Checklist Name");
                            AddColumn(columns, "ChecklistType", "Checklist Type");
                            AddColumn(columns, "Frequency", "Frequency");
                            AddColumn(columns, "Sopnumber", "Sopnumber");
                            AddColumn(columns, "Department", "Department");
                            AddColumn(columns, "VersionNo", "Version No");
                            AddColumn(columns, "EffectiveDate", "Effective Date");
                            AddColumn(columns, "Status", "Status");
                            AddColumn(columns, "CreatedBy", "Created By");
                            AddColumn(columns, "CreatedDate", "Created Date");
                            AddColumn(columns, "ModifiedBy", "Modified By");
                            AddColumn(columns, "ModifiedDate", "Modified Date");
                            // These columns start hidden; the export skips them for as long as
                            // they stay hidden.
                            AddColumn(columns, "ExtraText1", "Extra Text1", false);
                            AddColumn(columns, "ExtraText2", "Extra Text2", false);
                            AddColumn(columns, "ExtraText3", "Extra Text3", false);
                            AddColumn(columns, "ExtraText4", "Extra Text4", false);
                            AddColumn(columns, "ExtraDate1", "Extra Date1", false);
                            AddColumn(columns, "ExtraDate2", "Extra Date2", false);
                            AddColumn(columns, "ExtraDate3", "Extra Date3", false);
                            AddColumn(columns, "ExtraDate4", "Extra Date4", false);

                            // A column with no Property and a fixed 70px width holds the delete
                            // button; turning off filtering and sorting keeps the grid from acting
                            // on a column without data.
                            columns.OpenComponent<RadzenDataGridColumn<ChecklistMaster>>(67);
                            columns.AddAttribute(68, "Filterable", false);
                            columns.AddAttribute(69, "Sortable", false);
                            columns.AddAttribute(70, "Width", "70px");
                            columns.AddAttribute(71, "TextAlign", TextAlign.Center);
                            // The template is called once for each row, and checklistMaster is
                            // that row's record.
                            columns.AddAttribute(72, "Template", (RenderFragment<ChecklistMaster>)(checklistMaster => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(73);
                                cell.AddAttribute(74, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(75, "Icon", "delete");
                                cell.AddAttribute(76, "Size", ButtonSize.Medium);
                                cell.AddAttribute(77, "Shade", Shade.Lighter);
                                cell.AddAttribute(78, "Variant", Variant.Flat);
                                // The lambda captures the row's record, so the shared handler
                                // knows which record to delete.
                                cell.AddAttribute(79, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, checklistMaster)));
                                // Keeps the click from bubbling up to the grid row that contains
                                // the button.
                                cell.AddEventStopPropagationAttribute(80, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Runs after the grid is created and stores it in grid0; the cast fits
                        // because the component opened at sequence 56 is this exact grid type.
                        gridColumn.AddComponentReferenceCapture(81, value => grid0 = (RadzenDataGrid<ChecklistMaster>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reuses sequence numbers 0 to 3 on each call, which Blazor handles like the body of a
        /// loop and matches repeated columns by their order.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, string property, string title, bool visible = true)
        {
            builder.OpenComponent<RadzenDataGridColumn<ChecklistMaster>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            // Visible is added only for hidden columns; the other columns keep the grid column's
            // default visibility.
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.CloseComponent();
        }
    }
}
