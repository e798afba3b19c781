/*
 * Shows gas detector checklist records in a Radzen data grid that supports searching, a
 * pending-only view, add and edit dialogs, row deletion and PDF export, with the whole page built
 * in code rather than markup. The field dailyChecklistDetectors is the one shared result set:
 * OnInitializedAsync fills it, Search and ShowPending replace it, BuildGrid binds it to the grid's
 * Data on each render, and ExportClick reads it. The grid instance is stored in grid0 by a
 * reference capture during rendering, so paging and reload calls run only after the first render.
 * Add and delete refresh the grid through grid0.Reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Security.Claims;


using Radzen;
using Radzen.Blazor;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;

using Microsoft.JSInterop;

using BriviTro.Models;
using BriviTro.Services;
using BriviTro.Models.LANRAVEX_Checklist;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Requires an authenticated user before the page at this route renders.
    /// </summary>
    [Authorize]
    [Route("/daily-checklist-detectors")]
    public class DailyChecklistDetectors : ComponentBase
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
        /// Single data service behind every list query, the delete call and the PDF byte generation
        /// on this page.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Current result set, replaced as a whole by each query. The grid and the export both read
        /// this reference, so a new assignment changes what both of them show.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistDetector> dailyChecklistDetectors;

        /// <summary>
        /// Assigned by AddComponentReferenceCapture in BuildGrid. It is null until the first render
        /// has finished.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistDetector> grid0;

        protected string search = "";

        /// <summary>
        /// Runs on every keystroke because it is wired to oninput. It first moves the grid back to
        /// page 0 so a shorter result never leaves the pager past its last page, then asks the
        /// service for rows whose listed string columns contain the term.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null value into an empty string rather than a null term.
            search = $"{args.Value}";

            await grid0.GoToPage(0);

            // The filter is a dynamic LINQ string. The $@ prefix interpolates nothing here,
            // because the @0 placeholder is filled from FilterParameters, so the typed text never
            // becomes part of the expression source.
            dailyChecklistDetectors = await AOL_ChecklistService.GetDailyChecklistDetectors(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.DetectorType.Contains(@0) || i.IdNumber.Contains(@0) || i.Location.Contains(@0) || i.O2WorkingStatus.Contains(@0) || i.LelWorkingStatus.Contains(@0) || i.Co2WorkingStatus.Contains(@0) || i.H2WorkingStatus.Contains(@0) || i.Status.Contains(@0) || i.Remark.Contains(@0) || i.DoneByName.Contains(@0) || i.Commends.Contains(@0) || i.ReviewedByName.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        /// <summary>
        /// Loads the first list with the same filter that Search uses. The search field still holds
        /// its empty initial value at this point.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            dailyChecklistDetectors = await AOL_ChecklistService.GetDailyChecklistDetectors(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.DetectorType.Contains(@0) || i.IdNumber.Contains(@0) || i.Location.Contains(@0) || i.O2WorkingStatus.Contains(@0) || i.LelWorkingStatus.Contains(@0) || i.Co2WorkingStatus.Contains(@0) || i.H2WorkingStatus.Contains(@0) || i.Status.Contains(@0) || i.Remark.Contains(@0) || i.DoneByName.Contains(@0) || i.Commends.Contains(@0) || i.ReviewedByName.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        /// <summary>
        /// Replaces the list with rows whose Status is exactly "Pending". Unlike Search, it fetches
        /// the rows before resetting to page 0, and it leaves the search field's text as it was.
        /// </summary>
        protected async System.Threading.Tasks.Task ShowPending()
        {

            dailyChecklistDetectors = await AOL_ChecklistService.GetDailyChecklistDetectors(new Query
            {
                Filter = @"i => i.Status == ""Pending""",
            });

            await grid0.GoToPage(0);
        }
        /// <summary>
        /// The grid reloads only after the dialog's task completes, that is, once the dialog is
        /// closed, so newly added rows show up.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddDailyChecklistDetector>("Add DailyChecklistDetector", null, new DialogOptions { Resizable = false, Draggable = false });

            await grid0.Reload();
        }

        /// <summary>
        /// Double-clicking a row opens the edit dialog for that row's Id, passed as the dialog's
        /// "Id" parameter.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(Radzen.DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistDetector> args)
        {
            await DialogService.OpenAsync<EditDailyChecklistDetector>("Edit DailyChecklistDetector", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });

        }
        /// <summary>
        /// Deletes one row after the user confirms. The confirmation, the service call and the
        /// reload all sit inside one try block, so any exception from them ends in the same error
        /// notification.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.DailyChecklistDetector dailyChecklistDetector)
        {
            try
            {
                // Confirm returns a nullable bool, and comparing with true treats a dismissed
                // dialog (null) the same as "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ChecklistService.DeleteDailyChecklistDetector(id:dailyChecklistDetector.Id);

                    // The grid reloads only when the service returns a non-null result. A null
                    // result leaves the displayed rows as they are, with no message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = @"Error", Detail = @"Unable to delete DailyChecklistDetector" });
            }
        }
        /// <summary>
        /// Exports the full last-loaded result set, not just the current page. Grid-level column
        /// filters and sorting do not act on the list being exported.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // The variable holds rows, not columns. A null or empty list ends the method with no
            // export and no message.
            var visibleColumns = dailyChecklistDetectors?.ToList();
            if (visibleColumns == null || !visibleColumns.Any()) return;

            // Only the "pdf" item value is handled, and any other value does nothing.
            if (args?.Value == "pdf")
            {
               var pdfData = AOL_ChecklistService.ExportDailyChecklistDetectorsToPDF(visibleColumns);
               // The PDF bytes are Base64-encoded because they cross JS interop as a string. The
               // browser function then receives the file name and this text.
               var base64 = Convert.ToBase64String(pdfData);
               await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", "DailyChecklistDetectorsReport.pdf", base64);
           }
        }

        /// <summary>
        /// Builds the page by hand. Each sequence number is a fixed constant tied to its position
        /// in the code, which the renderer's diffing depends on, so numbers must not be computed at
        /// runtime or reused within the same builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The title text sits in a nested fragment with its own builder, which is why its
            // sequence number 2 does not clash with the outer numbering.
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "DailyChecklistDetectors")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", new RenderFragment(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", new RenderFragment(BuildHeader));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // EventCallback created with this as receiver re-renders the component once Search
                // completes, which is how the new list reaches the grid.
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", new RenderFragment(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", 12);
                    row.AddAttribute(17, "ChildContent", new RenderFragment(BuildGrid));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two half-width columns on medium screens: a heading on the left and, on the
        /// right, the export, pending and add buttons aligned to the end.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddAttribute(1, "Size", 12);
            row.AddAttribute(2, "SizeMD", 6);
            row.AddAttribute(3, "ChildContent", new RenderFragment(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddAttribute(5, "Text", "Daily Checklist For Gas Detectors");
                column.AddAttribute(6, "TextStyle", TextStyle.H5);
                column.AddAttribute(7, "TagName", TagName.H1);
                column.AddAttribute(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(9);
            row.AddAttribute(10, "Size", 12);
            row.AddAttribute(11, "SizeMD", 6);
            row.AddAttribute(12, "ChildContent", new RenderFragment(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddAttribute(14, "Orientation", Orientation.Horizontal);
                column.AddAttribute(15, "AlignItems", AlignItems.Center);
                column.AddAttribute(16, "JustifyContent", JustifyContent.End);
                column.AddAttribute(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", new RenderFragment(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(19);
                    buttons.AddAttribute(20, "Icon", "get_app");
                    buttons.AddAttribute(21, "Text", "Export");
                    // The split button hands the chosen item to ExportClick, whose Value ("pdf")
                    // selects the format.
                    buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(23, "Variant", Variant.Flat);
                    buttons.AddAttribute(24, "Shade", Shade.Lighter);
                    buttons.AddAttribute(25, "ChildContent", new RenderFragment(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(26);
                        items.AddAttribute(27, "Text", "PDF");
                        items.AddAttribute(28, "Value", "pdf");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(29);
                    buttons.AddAttribute(30, "Icon", "work_history");
                    buttons.AddAttribute(31, "Text", "Pending");
                    buttons.AddAttribute(32, "Variant", Variant.Flat);
                    // EventCallback.Factory accepts ShowPending even though it takes no arguments,
                    // so the mouse event data is simply dropped.
                    buttons.AddAttribute(33, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(34);
                    buttons.AddAttribute(35, "Icon", "add_circle_outline");
                    buttons.AddAttribute(36, "Text", "Add");
                    buttons.AddAttribute(37, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(38, "Variant", Variant.Flat);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        /// <summary>
        /// Binds the grid to the current list and wires row double-click to editing. Because Data
        /// is read from the field at render time, reassigning the field and then re-rendering is
        /// enough to update the grid.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<DailyChecklistDetector>>(0);
            column.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddAttribute(2, "ColumnWidth", "200px");
            column.AddAttribute(3, "AllowFiltering", true);
            column.AddAttribute(4, "AllowPaging", true);
            column.AddAttribute(5, "AllowSorting", true);
            column.AddAttribute(6, "ShowPagingSummary", true);
            column.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            column.AddAttribute(8, "Data", dailyChecklistDetectors);
            column.AddAttribute(9, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<DailyChecklistDetector>>(this, EditRow));
            column.AddAttribute(10, "Columns", new RenderFragment(BuildColumns));
            // The cast is needed because the capture callback receives the component as object.
            column.AddComponentReferenceCapture(11, value => grid0 = (RadzenDataGrid<DailyChecklistDetector>)value);
            column.CloseComponent();
        }

        /// <summary>
        /// Declares the grid columns in display order. Most go through AddColumn, whose regions
        /// keep each column's inner numbering apart, while the O2 reading column and the delete
        /// column are written inline with the sequences 7–13 and 27–40 that lie between the region
        /// numbers.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            AddColumn(columns, 0, "Id", "Id", false);
            AddColumn(columns, 1, "ChecklistId", "Checklist Id", false);
            AddColumn(columns, 2, "ChecklistDate", "Checklist Date", false);
            AddColumn(columns, 3, "DetectorType", "Detector Type");
            AddColumn(columns, 4, "IdNumber", "Id Number");
            AddColumn(columns, 5, "Location", "Location");
            // The property is O2WorkingStatus but the header reads just "Working Status".
            AddColumn(columns, 6, "O2WorkingStatus", "Working Status");

            columns.OpenComponent<RadzenDataGridColumn<DailyChecklistDetector>>(7);
            columns.AddAttribute(8, "Property", "O2Reading");
            columns.AddAttribute(9, "Title", "Reading");
            // The template renders the O2 reading as a span whose text color comes from
            // GetReadingColor for that row.
            columns.AddAttribute(10, "Template", new RenderFragment<DailyChecklistDetector>(data => cell =>
            {
                cell.OpenElement(11, "span");
                cell.AddAttribute(12, "style", "color:" + GetReadingColor(data));
                cell.AddContent(13, data.O2Reading);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            AddColumn(columns, 14, "LelWorkingStatus", "Lel Working Status", false);
            AddColumn(columns, 15, "LelReading", "Lel Reading", false);
            AddColumn(columns, 16, "Co2WorkingStatus", "Co2 Working Status", false);
            AddColumn(columns, 17, "Co2Reading", "Co2 Reading", false);
            AddColumn(columns, 18, "H2WorkingStatus", "H2 Working Status", false);
            AddColumn(columns, 19, "H2Reading", "H2 Reading", false);
            AddColumn(columns, 20, "Status", "Status");
            AddColumn(columns, 21, "Remark", "Remark");
            AddColumn(columns, 22, "DoneByName", "Done By Name");
            AddColumn(columns, 23, "DoneByTimestamp", "Done By Timestamp");
            // Property and title are both spelled "Commends", matching the model member the search
            // filter also uses.
            AddColumn(columns, 24, "Commends", "Commends", false);
            AddColumn(columns, 25, "ReviewedByName", "Reviewed By Name");
            AddColumn(columns, 26, "ReviewedByTimestamp", "Reviewed By Timestamp");

            columns.OpenComponent<RadzenDataGridColumn<DailyChecklistDetector>>(27);
            columns.AddAttribute(28, "Filterable", false);
            columns.AddAttribute(29, "Sortable", false);
            columns.AddAttribute(30, "Width", "70px");
            columns.AddAttribute(31, "TextAlign", TextAlign.Center);
            // The lambda captures each row's item, so every delete button deletes its own record.
            columns.AddAttribute(32, "Template", new RenderFragment<DailyChecklistDetector>(dailyChecklistDetector => cell =>
            {
                cell.OpenComponent<RadzenButton>(33);
                cell.AddAttribute(34, "ButtonStyle", ButtonStyle.Danger);
                cell.AddAttribute(35, "Icon", "delete");
                cell.AddAttribute(36, "Size", ButtonSize.Medium);
                cell.AddAttribute(37, "Shade", Shade.Lighter);
                cell.AddAttribute(38, "Variant", Variant.Flat);
                cell.AddAttribute(39, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, dailyChecklistDetector)));
                // Stops the click from bubbling to the row, so pressing delete does not also act
                // as a click on the row.
                cell.AddEventStopPropagationAttribute(40, "onclick", true);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Adds one bound column inside its own region. The region gives the column a fresh
        /// sequence space, so the fixed numbers 0–3 can repeat across calls while the sequence
        /// passed in tells the regions apart.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible = true)
        {
            columns.OpenRegion(sequence);
            columns.OpenComponent<RadzenDataGridColumn<DailyChecklistDetector>>(0);
            columns.AddAttribute(1, "Property", property);
            columns.AddAttribute(2, "Title", title);
            // Visible is set only when hiding a column, so a visible column keeps the grid's
            // default.
            if (!visible)
            {
                columns.AddAttribute(3, "Visible", false);
            }
            columns.CloseComponent();
            columns.CloseRegion();
        }

        /// <summary>
        /// Picks a display color for a row's O2Reading. It turns the value into text, parses it as
        /// a double with the current culture, and checks the result against the range for the row's
        /// DetectorType. The same O2Reading value is checked for every type.
        /// </summary>
        private string GetReadingColor(DailyChecklistDetector data)
        {
            // A value whose text is empty gets black and is never parsed.
            if (string.IsNullOrEmpty(data.O2Reading.ToString())) return "black";
                var o2 = data.O2Reading.ToString();
                
                // Text that cannot be parsed as a number gets black instead of a range color.
                if (!double.TryParse(o2, out double value)) return "black";

                // Type names match exactly and case-sensitively. For example, "o2" or "CH4" falls
                // through to the default and gets black.
                switch (data.DetectorType)
                {
                    case "O2":
                        // Both bounds are inclusive. For example, 20.9 gives green, while 19.4 and
                        // 23.1 give red.
                        return (value >= 19.5 && value <= 23.0) ? "green" : "red";
                        

                    case "LEL":
                        // For example, a LEL row reading 20 gives green, 20.5 gives red, and any
                        // negative value gives red.
                        return (value >= 0 && value <= 20) ? "green" : "red";

                    case "CO2":
                        return (value >= 0 && value <= 20) ? "green" : "red";

                    case "H2":
                        // For example, an H2 row reading 5 gives green, while 5.1 gives red.
                        return (value >= 0 && value <= 5) ? "green" : "red";

                    default: return "black";
                }
        }
    }
}
