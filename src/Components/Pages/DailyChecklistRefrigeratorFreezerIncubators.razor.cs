/*
 * Shows daily refrigerator, freezer and incubator checklist records in a Radzen data grid, with
 * the whole page built in code in BuildRenderTree. The rows live in one shared field that three
 * paths replace: the first load and the search box both query the checklist service with the same
 * nine-column text filter, and the Pending button loads only rows whose Remark is "Pending". Add
 * and edit open dialogs, delete asks for confirmation before calling the service, and export sends
 * the rows currently held to the service as PDF bytes and then to a browser download function. The
 * grid instance reaches grid0 only through reference capture during rendering, so the handlers
 * that use grid0 depend on the page having rendered once. Three colour helpers turn the
 * temperature and CO2 readings green or red by range, or black when no range applies.
 */
using BriviTro.Models.LANRAVEX_Checklist;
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
    /// Only signed-in users can reach this page, which is served at the route on the next line.
    /// </summary>
    [Authorize]
    [Route("/daily-checklist-refrigerator-freezer-incubators")]
    public class DailyChecklistRefrigeratorFreezerIncubators : ComponentBase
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
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        /// <summary>
        /// Holds the rows bound to the grid. Search, OnInitializedAsync and ShowPending each
        /// replace it whole, and ExportClick exports whatever it holds, so an export made after
        /// pressing Pending contains only the pending rows.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator> dailyChecklistRefrigeratorFreezerIncubators;

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree and null until the first render.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator> grid0;
        /// <summary>
        /// The first load passes this empty value, so it runs the same filter as a search box that
        /// has been cleared.
        /// </summary>
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            // The interpolation turns a null value into an empty string, so the filter parameter
            // is never null.
            search = $"{args.Value}";

            // Moves the grid back to its first page before the new rows arrive, so the results are
            // not shown from an old page number that may no longer exist.
            await grid0.GoToPage(0);

            // The typed text is bound to the @0 placeholder through FilterParameters and is never
            // pasted into the filter string. Because the nine Contains checks are joined with ||,
            // a row matches when any one of those columns contains the text.
            dailyChecklistRefrigeratorFreezerIncubators = await AOL_ChecklistService.GetDailyChecklistRefrigeratorFreezerIncubators(new Query { Filter = $@"i => i.ChecklistId.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.EquipmentCondition.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.TimeSlot.Contains(@0) || i.Remark.Contains(@0) || i.DoneByName.Contains(@0) || i.ReviewedByName.Contains(@0)", FilterParameters = new object[] { search } });
        }
        protected override async Task OnInitializedAsync()
        {
            // Uses the same filter string as Search, so a change to the searchable columns has to
            // be made in both places.
            dailyChecklistRefrigeratorFreezerIncubators = await AOL_ChecklistService.GetDailyChecklistRefrigeratorFreezerIncubators(new Query { Filter = $@"i => i.ChecklistId.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentId.Contains(@0) || i.EquipmentCondition.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.TimeSlot.Contains(@0) || i.Remark.Contains(@0) || i.DoneByName.Contains(@0) || i.ReviewedByName.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Ignores the search text and loads only rows whose Remark is exactly "Pending"; the
        /// doubled quotes in the verbatim string become literal quotes in the filter.
        /// </summary>
        protected async Task ShowPending()
        {
            dailyChecklistRefrigeratorFreezerIncubators = await AOL_ChecklistService
                .GetDailyChecklistRefrigeratorFreezerIncubators(new Query { Filter = $@"i => i.Remark == ""Pending""" });
            // Unlike Search, the page reset comes after the rows are replaced.
            await grid0.GoToPage(0);
        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // The await holds the method here until the dialog closes, and whatever the dialog
            // returns is ignored.
            await DialogService.OpenAsync<AddDailyChecklistRefrigeratorFreezerIncubator>("Add DailyChecklistRefrigeratorFreezerIncubator", null, new DialogOptions { Resizable = false, Draggable = false });
            // Refreshes the grid only after the add dialog has closed.
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator> args)
        {
            // The edit dialog receives only the record's Id, under the parameter name "Id".
            await DialogService.OpenAsync<EditDailyChecklistRefrigeratorFreezerIncubator>("Edit DailyChecklistRefrigeratorFreezerIncubator", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator dailyChecklistRefrigeratorFreezerIncubator)
        {
            try
            {
                // Confirm returns a nullable bool, so the comparison with true treats a dismissed
                // dialog (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ChecklistService.DeleteDailyChecklistRefrigeratorFreezerIncubator(dailyChecklistRefrigeratorFreezerIncubator.Id);
                    // The grid is reloaded only when the service returns a result for the delete.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception raised by the confirmation or by the delete ends up here and is
                // shown as a generic error notification without its details.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete DailyChecklistRefrigeratorFreezerIncubator" });                
            }
        }

        protected async Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // Turns the held rows into a list that is passed to the export service. A null field
            // or an empty list makes the method return without doing anything.
            var dailyChecklistRefrigeratorFreezerIncubatorsList = dailyChecklistRefrigeratorFreezerIncubators?.ToList();

            // Ensure the list is not empty
            if (dailyChecklistRefrigeratorFreezerIncubatorsList == null || !dailyChecklistRefrigeratorFreezerIncubatorsList.Any())
            {
                return;
            }

            // Only the item whose value is "pdf" is handled, so a null item or any other value
            // exports nothing.
            if (args?.Value == "pdf")
            {
                // The result is passed to Convert.ToBase64String, so it is a byte array holding
                // the PDF.
                var fileStream = AOL_ChecklistService.ExportDailyChecklistRefrigeratorFreezerIncubatorsToPDF(dailyChecklistRefrigeratorFreezerIncubatorsList);

                string pdfBase64 = Convert.ToBase64String(fileStream);
                // Needs a JavaScript function with this name on the page, which receives the file
                // name and the Base64 text.
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", "DailyChecklistReport.pdf", pdfBase64);
            }

        }

        /// <summary>
        /// Every frame gets a fixed sequence number so the renderer can compare one render with the
        /// next. The helper methods below use ranges counted up from the number they are given, so
        /// each call's starting number must leave room for that range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The nested fragment continues the numbering at 2, inside the PageTitle component
            // opened at 0.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DailyChecklistRefrigeratorFreezerIncubators")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddComponentParameter(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(9);
                    header.AddComponentParameter(10, "Size", (int?)12);
                    header.AddComponentParameter(11, "SizeMD", (int?)6);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddComponentParameter(14, "Text", "Daily Checklist For Refrigerator/Freezer/Incubators");
                        titleColumn.AddComponentParameter(15, "TextStyle", TextStyle.H5);
                        titleColumn.AddComponentParameter(16, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(17, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(19);
                    header.AddComponentParameter(20, "Size", (int?)12);
                    header.AddComponentParameter(21, "SizeMD", (int?)6);
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddComponentParameter(30, "Icon", "get_app");
                            buttons.AddComponentParameter(31, "Text", "Export");
                            // The delete column uses sequence numbers 155 to 168, which come after
                            // the last range used by the helper columns.
                            buttons.AddComponentParameter(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddComponentParameter(37, "Text", "PDF");
                                items.AddComponentParameter(38, "Value", "pdf");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(40);
                            buttons.AddComponentParameter(41, "Icon", "work_history");
                            buttons.AddComponentParameter(42, "Text", "Pending");
                            buttons.AddComponentParameter(43, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(46);
                            buttons.AddComponentParameter(47, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(48, "Text", "Add");
                            buttons.AddComponentParameter(49, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddComponentParameter(50, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(52);
                stack.AddComponentParameter(53, "Placeholder", "Search ...");
                stack.AddComponentParameter(54, "Style", "display: block; width: 100%; border-radius: 20px");
                stack.AddComponentParameter(55, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddComponentParameter(56, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(58);
                stack.AddAttribute(59, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(60);
                    row.AddComponentParameter(61, "SizeMD", (int?)12);
                    row.AddAttribute(62, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenDataGrid<DailyChecklistRefrigeratorFreezerIncubator>>(63);
                        column.AddComponentParameter(64, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        column.AddComponentParameter(65, "ColumnWidth", "200px");
                        column.AddComponentParameter(66, "AllowFiltering", true);
                        column.AddComponentParameter(67, "AllowPaging", true);
                        column.AddComponentParameter(68, "AllowSorting", true);
                        column.AddComponentParameter(69, "ShowPagingSummary", true);
                        column.AddComponentParameter(70, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Each render passes the current reference of the field, so rows assigned
                        // to it show up on the next render.
                        column.AddComponentParameter(71, "Data", dailyChecklistRefrigeratorFreezerIncubators);
                        column.AddComponentParameter(72, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<DailyChecklistRefrigeratorFreezerIncubator>>(this, EditRow));
                        column.AddAttribute(73, "Columns", (RenderFragment)(columns =>
                        {
                            // A plain column uses its sequence number plus up to three more, so 74
                            // takes 74 to 77. A coloured column uses its number plus six more, so
                            // 111 takes 111 to 117, and the next column starts at 119.
                            AddGridColumn(columns, 74, "Id", "Id", false);
                            AddGridColumn(columns, 79, "ChecklistId", "Checklist Id", false);
                            AddGridColumn(columns, 84, "EquipmentName", "Equipment Name", true);
                            AddGridColumn(columns, 88, "EquipmentId", "Equipment Id", true);
                            AddGridColumn(columns, 92, "EquipmentCondition", "Equipment Condition", true);
                            AddGridColumn(columns, 96, "ChecklistDate", "Checklist Date", false);
                            AddGridColumn(columns, 101, "FrequencyInterval", "Frequency Interval", false);
                            AddGridColumn(columns, 106, "TimeSlot", "Time Slot", false);
                            // Each coloured column gets its own colour rule and a function that
                            // reads the value shown in the cell.
                            AddColoredGridColumn(columns, 111, "RoomTemperature", "Room Temperature", GetRoomTempColor, data => data.RoomTemperature);
                            AddColoredGridColumn(columns, 119, "TempReading", "Temp Reading", GetTempReadingColor, data => data.TempReading);
                            AddColoredGridColumn(columns, 127, "Co2Reading", "Co2 Reading", GetCo2Color, data => data.Co2Reading);
                            AddGridColumn(columns, 135, "Remark", "Remark", true);
                            AddGridColumn(columns, 139, "DoneByName", "Done By Name", true);
                            AddGridColumn(columns, 143, "DoneByTimestamp", "Done By Timestamp", true);
                            AddGridColumn(columns, 147, "ReviewedByName", "Reviewed By Name", true);
                            AddGridColumn(columns, 151, "ReviewedByTimestamp", "Reviewed By Timestamp", true);

                            columns.OpenComponent<RadzenDataGridColumn<DailyChecklistRefrigeratorFreezerIncubator>>(155);
                            columns.AddComponentParameter(156, "Filterable", false);
                            columns.AddComponentParameter(157, "Sortable", false);
                            columns.AddComponentParameter(158, "Width", "70px");
                            columns.AddComponentParameter(159, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(160, "Template", (RenderFragment<DailyChecklistRefrigeratorFreezerIncubator>)(item => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(161);
                                cell.AddComponentParameter(162, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddComponentParameter(163, "Icon", "delete");
                                cell.AddComponentParameter(164, "Size", ButtonSize.Medium);
                                cell.AddComponentParameter(165, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(166, "Variant", Variant.Flat);
                                // The lambda captures the item for this row, so the click deletes
                                // the record the button was rendered for.
                                cell.AddComponentParameter(167, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, item)));
                                // Stops the click from bubbling up to the grid row, so pressing
                                // delete triggers only the delete handler.
                                cell.AddEventStopPropagationAttribute(168, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // This is the only place grid0 is assigned.
                        column.AddComponentReferenceCapture(169, value => grid0 = (RadzenDataGrid<DailyChecklistRefrigeratorFreezerIncubator>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a bound, titled column, and adds the Visible parameter only for hidden columns. The
        /// parameter is skipped for visible ones and keeps its fixed number sequence + 3 when
        /// present, which leaves the numbering the same from one render to the next.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string property, string title, bool visible)
        {
            builder.OpenComponent<RadzenDataGridColumn<DailyChecklistRefrigeratorFreezerIncubator>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Property", property);
            builder.AddComponentParameter(sequence + 2, "Title", title);
            if (!visible)
            {
                builder.AddComponentParameter(sequence + 3, "Visible", false);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a column whose cell template wraps the value from getValue in a span, styled with
        /// the colour that getColor returns for the same row. The column uses sequence numbers
        /// sequence through sequence + 6.
        /// </summary>
        private static void AddColoredGridColumn(RenderTreeBuilder builder, int sequence, string property, string title,
            Func<DailyChecklistRefrigeratorFreezerIncubator, string> getColor, Func<DailyChecklistRefrigeratorFreezerIncubator, object> getValue)
        {
            builder.OpenComponent<RadzenDataGridColumn<DailyChecklistRefrigeratorFreezerIncubator>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Property", property);
            builder.AddComponentParameter(sequence + 2, "Title", title);
            builder.AddAttribute(sequence + 3, "Template", (RenderFragment<DailyChecklistRefrigeratorFreezerIncubator>)(data => cell =>
            {
                cell.OpenElement(sequence + 4, "span");
                cell.AddAttribute(sequence + 5, "style", "color:" + getColor(data));
                cell.AddContent(sequence + 6, getValue(data));
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }

        private string GetRoomTempColor(BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator data)
        {
            // The value is turned into a string and then parsed as a double using the current
            // culture. Anything that does not parse is shown in black.
            if (!double.TryParse(data.RoomTemperature.ToString(), out double temp))
                return "black"; // Default color

            // Both limits are included, so 21 and 25 are green. For example, 23.5 is green and
            // 25.1 is red.
            return (temp >= 21 && temp <= 25) ? "green" : "red";
        }

        // Function to determine Temp Reading color
        private string GetTempReadingColor(BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator data)
        {
            // Parses the reading the same way as GetRoomTempColor, and text that does not parse is
            // shown in black.
            if (!double.TryParse(data.TempReading.ToString(), out double temp))
                return "black"; // Default color

            // Selects the range by an exact, case-sensitive match on EquipmentName. A name not
            // listed here gives black even when the reading is a valid number.
            switch (data.EquipmentName)
            {
                case "Refrigerator":
                    // For example, a refrigerator at 9 is red and one at 2 is green, because the
                    // limits are inclusive.
                    return (temp >= 2 && temp <= 8) ? "green" : "red";
                case "Freezer":
                    // The ranges are negative, so -25 lies inside -80 to -20 and is green, while
                    // -10 is red.
                    return (temp >= -80 && temp <= -20) ? "green" : "red";
                // This pattern matches either incubator name, so both share the range 36 to 38.
                case "Incubator" or "CO2 Incubator":
                    return (temp >= 36 && temp <= 38) ? "green" : "red";
                default:
                    return "black";
            }
        }

        // Function to determine Co2 Reading color (only for Incubators)
        private string GetCo2Color(BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator data)
        {
            // Text that does not parse as a double is shown in black, whatever the equipment is.
            if (!double.TryParse(data.Co2Reading.ToString(), out double co2))
                return "black"; // Default color

            // CO2 is coloured only for the two incubator names, and every other piece of equipment
            // falls through to black.
            if (data.EquipmentName is "Incubator" or "CO2 Incubator")
            {
                // Two separate inclusive bands count as green: 4 to 6 and 7 to 9. A reading
                // between them, such as 6.5, is red, and so is 3.9.
                return ((co2 >= 4 && co2 <= 6) || (co2 >= 7 && co2 <= 9)) ? "green" : "red";
            }

            return "black"; // Default for other types
        }
    }
}
