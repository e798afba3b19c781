/*
 * Renders a page, open only to authorized users, that lists UPS daily checklist records in a
 * Radzen data grid. It offers a free-text search box, Excel export, an add button, double-click
 * editing and a delete button on each row. The checklist service fills the upsDailyChecklists
 * field on initialization and again on each search. The grid is bound to that field and is stored
 * in grid0 when it renders. Add, delete and search all call grid0, so they rely on the grid having
 * rendered at least once. BuildRenderTree builds the markup in code and passes the header, grid
 * and column parts to helper methods.
 */
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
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
    [Authorize]
    [Route("/ups-daily-checklists")]
    public class UpsDailyChecklists : ComponentBase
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
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            // String interpolation turns a null value into an empty string instead of throwing.
            search = $"{args.Value}";

            await grid0.GoToPage(0);

            // The filter is a string expression parsed by the query layer, and all nine Contains
            // calls share one parameter. Columns outside this list, such as Capacity or the
            // electrical readings, are not searched.
            upsDailyChecklists = await LANRAVEX_Checklist2Service.GetUpsDailyChecklists(new Query { Filter = $@"i => i.UpsType.Contains(@0) || i.Location.Contains(@0) || i.IdNumber.Contains(@0) || i.EquipmentCondition.Contains(@0) || i.Frequency.Contains(@0) || i.Remark.Contains(@0) || i.ApproveStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Data source for both the grid and the Excel export. Initialization and each search
        /// replace it as a whole.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist> upsDailyChecklists;

        /// <summary>
        /// Set by the reference capture in BuildGrid. It is null until the grid has rendered, and
        /// Search, AddButtonClick and GridDeleteButtonClick use it without a null check.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist> grid0;
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Loads the first data set with the empty search text, using the same filter string as
        /// Search. If the searched columns change, both places must change together.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            upsDailyChecklists = await LANRAVEX_Checklist2Service.GetUpsDailyChecklists(new Query { Filter = $@"i => i.UpsType.Contains(@0) || i.Location.Contains(@0) || i.IdNumber.Contains(@0) || i.EquipmentCondition.Contains(@0) || i.Frequency.Contains(@0) || i.Remark.Contains(@0) || i.ApproveStatus.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Awaiting OpenAsync waits until the add dialog closes, and only then is the grid
        /// reloaded, so the reload comes after whatever the dialog did.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddUpsDailyChecklist>("Add UpsDailyChecklist", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist> args)
        {
            // The dialog receives only the row's LogId, passed under the name "LogId", which must
            // match a parameter of the edit dialog.
            await DialogService.OpenAsync<EditUpsDailyChecklist>("Edit UpsDailyChecklist", new Dictionary<string, object> { {"LogId", args.Data.LogId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Deletes the row this button was rendered for. Confirm can return null when the dialog is
        /// dismissed, so comparing with true treats a dismissal as a no. The grid reloads only when
        /// the service returns a non-null result. Any exception from the confirm, the delete or the
        /// reload ends in the same generic error notification, and the exception itself is
        /// discarded.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist upsDailyChecklist)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_Checklist2Service.DeleteUpsDailyChecklist(upsDailyChecklist.LogId);

                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete UpsDailyChecklist" });
            }
        }
        
        protected async Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // Copies the field into a local list that hides it by name. The export covers the
            // records from the last load or search, not the grid's own column filters, sorting or
            // current page.
            var upsDailyChecklists = this.upsDailyChecklists?.ToList();
            // Nothing is exported when no data has loaded yet or the last query returned no rows.
            if (upsDailyChecklists == null || !upsDailyChecklists.Any()) return;

            // Only the "xlsx" item value starts an export. Any other value, or a null item, falls
            // through and does nothing.
            if (args?.Value == "xlsx")
            {
                var excelData = await LANRAVEX_Checklist2Service.ExportUpsDailyChecklistsToExcel(upsDailyChecklists);

                // Passes the workbook bytes, the file name and the spreadsheet MIME type to a
                // browser-side function named downloadFile. That function must exist in the page's
                // JavaScript.
                await JSRuntime.InvokeVoidAsync("downloadFile", "UpsDailyReport.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excelData);
            }
        }

        /// <summary>
        /// Grid columns in display order, each giving the model property it binds, the header text,
        /// and whether it is shown. Property strings must name properties of UpsDailyChecklist.
        /// Example: ("LogId", "Log Id", false) gives a column bound to LogId, titled "Log Id", that
        /// is hidden.
        /// </summary>
        private static readonly (string Property, string Title, bool Visible)[] gridColumns = new[]
        {
            ("LogId", "Log Id", false),
            ("UpsType", "Ups Type", false),
            ("Location", "Location", true),
            ("IdNumber", "Id Number", true),
            ("Capacity", "Capacity", true),
            ("EquipmentCondition", "Equipment Condition", true),
            ("ChecklistDate", "Checklist Date", false),
            ("Frequency", "Frequency", false),
            ("ReadingTime", "Reading Time", false),
            ("InputRn", "Input Rn", true),
            ("InputYn", "Input Yn", true),
            ("InputBn", "Input Bn", true),
            ("OutputRn", "Output Rn", true),
            ("OutputYn", "Output Yn", true),
            ("OutputBn", "Output Bn", true),
            ("OutputCurrentR", "Output CurrentR", true),
            ("OutputCurrentY", "Output CurrentY", true),
            ("OutputCurrentB", "Output CurrentB", true),
            ("OutputLoadR", "Output LoadR", true),
            ("OutputLoadY", "Output LoadY", true),
            ("OutputLoadB", "Output LoadB", true),
            ("AvgOutputLoad", "Avg Output Load", false),
            ("LoadPercentage", "Load Percentage", false),
            ("BatteryVoltage", "Battery Voltage", true),
            ("FrequencyHz", "Frequency Hz", true),
            ("Temperature", "Temperature", true),
            ("Remark", "Remark", true),
            ("ApproveStatus", "Approve Status", true),
            ("DoneBy", "Done By", true),
            ("DoneDatetime", "Done Datetime", true),
            ("ReviewedBy", "Reviewed By", true),
            ("ReviewedDatetime", "Reviewed Datetime", true)
        };

        /// <summary>
        /// Builds the page markup in code. Each call site passes a fixed literal sequence number,
        /// so the renderer can match elements between renders. These numbers must stay constant and
        /// must not be computed at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "UpsDailyChecklists")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenRow>(5);
                stackBuilder.AddComponentParameter(6, "AlignItems", AlignItems.Center);
                stackBuilder.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeaderRow);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenTextBox>(8);
                stackBuilder.AddComponentParameter(9, "Placeholder", "Search ...");
                stackBuilder.AddComponentParameter(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // Binds Search to the input event rather than the change event, which is why the
                // search runs while the user types.
                stackBuilder.AddComponentParameter(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stackBuilder.AddComponentParameter(12, "aria-label", "Search by all string columns");
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenRow>(13);
                stackBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenColumn>(15);
                    rowBuilder.AddComponentParameter(16, "SizeMD", (int?)12);
                    rowBuilder.AddAttribute(17, "ChildContent", (RenderFragment)BuildGrid);
                    rowBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The left column holds the page heading and the right column holds the Export and Add
        /// buttons. Each column takes the full width on small screens (Size 12) and half the width
        /// from the medium breakpoint up (SizeMD 6).
        /// </summary>
        private void BuildHeaderRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", (int?)12);
            builder.AddComponentParameter(2, "SizeMD", (int?)6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenText>(4);
                columnBuilder.AddComponentParameter(5, "Text", "UPS Daily Checklists");
                columnBuilder.AddComponentParameter(6, "TextStyle", TextStyle.H5);
                columnBuilder.AddComponentParameter(7, "TagName", TagName.H1);
                columnBuilder.AddComponentParameter(8, "Style", "margin: 0");
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(9);
            builder.AddComponentParameter(10, "Size", (int?)12);
            builder.AddComponentParameter(11, "SizeMD", (int?)6);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenStack>(13);
                columnBuilder.AddComponentParameter(14, "Orientation", Orientation.Horizontal);
                columnBuilder.AddComponentParameter(15, "AlignItems", AlignItems.Center);
                columnBuilder.AddComponentParameter(16, "JustifyContent", JustifyContent.End);
                columnBuilder.AddComponentParameter(17, "Gap", "0.5rem");
                columnBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<RadzenSplitButton>(19);
                    buttonsBuilder.AddComponentParameter(20, "Icon", "get_app");
                    buttonsBuilder.AddComponentParameter(21, "Text", "Export");
                    // The split button's Click passes the chosen item, and ExportClick checks that
                    // item's Value ("xlsx" below).
                    buttonsBuilder.AddComponentParameter(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttonsBuilder.AddComponentParameter(23, "Variant", Variant.Flat);
                    buttonsBuilder.AddComponentParameter(24, "Shade", Shade.Lighter);
                    buttonsBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<RadzenSplitButtonItem>(26);
                        itemBuilder.AddComponentParameter(27, "Text", "Excel");
                        itemBuilder.AddComponentParameter(28, "Value", "xlsx");
                        itemBuilder.CloseComponent();
                    }));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<RadzenButton>(29);
                    buttonsBuilder.AddComponentParameter(30, "Icon", "add_circle_outline");
                    buttonsBuilder.AddComponentParameter(31, "Text", "Add");
                    buttonsBuilder.AddComponentParameter(32, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttonsBuilder.AddComponentParameter(33, "Variant", Variant.Flat);
                    buttonsBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds the grid to the current contents of upsDailyChecklists on each render, so
        /// replacing the field and re-rendering shows the new data. Double-clicking a row opens the
        /// edit dialog.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>>(0);
            builder.AddComponentParameter(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddComponentParameter(2, "ColumnWidth", "200px");
            builder.AddComponentParameter(3, "AllowFiltering", true);
            builder.AddComponentParameter(4, "AllowPaging", true);
            builder.AddComponentParameter(5, "AllowSorting", true);
            builder.AddComponentParameter(6, "ShowPagingSummary", true);
            builder.AddComponentParameter(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            builder.AddComponentParameter(8, "Data", upsDailyChecklists);
            builder.AddComponentParameter(9, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>>(this, EditRow));
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildColumns);
            // Stores the rendered grid instance in grid0 so the event handlers can call it.
            builder.AddComponentReferenceCapture(11, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one column for each gridColumns entry, then a fixed delete column at the end.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            foreach (var column in gridColumns)
            {
                // The same sequence numbers, 0 to 3, are used on every pass of the loop. This is
                // the usual pattern for loops in render code written by hand, and the renderer
                // matches the columns in order.
                builder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>>(0);
                builder.AddComponentParameter(1, "Property", column.Property);
                builder.AddComponentParameter(2, "Title", column.Title);
                // Visible is set only for hidden columns; visible ones keep the grid column's
                // default.
                if (!column.Visible)
                {
                    builder.AddComponentParameter(3, "Visible", false);
                }
                builder.CloseComponent();
            }

            // The delete column cannot be filtered or sorted. Its sequence numbers start at 4,
            // after the loop's 0 to 3.
            builder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>>(4);
            builder.AddComponentParameter(5, "Filterable", false);
            builder.AddComponentParameter(6, "Sortable", false);
            builder.AddComponentParameter(7, "Width", "70px");
            builder.AddComponentParameter(8, "TextAlign", TextAlign.Center);
            // The template runs once for each row, and the lambda captures that row, so each
            // button deletes its own record.
            builder.AddAttribute(9, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>)(upsDailyChecklist => buttonBuilder =>
            {
                buttonBuilder.OpenComponent<RadzenButton>(10);
                buttonBuilder.AddComponentParameter(11, "ButtonStyle", ButtonStyle.Danger);
                buttonBuilder.AddComponentParameter(12, "Icon", "delete");
                buttonBuilder.AddComponentParameter(13, "Size", ButtonSize.Medium);
                buttonBuilder.AddComponentParameter(14, "Shade", Shade.Lighter);
                buttonBuilder.AddComponentParameter(15, "Variant", Variant.Flat);
                buttonBuilder.AddComponentParameter(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, upsDailyChecklist)));
                // Stops the click from reaching the row underneath, so pressing delete does not
                // also count as a click on the row.
                buttonBuilder.AddEventStopPropagationAttribute(17, "onclick", true);
                buttonBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
