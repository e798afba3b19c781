/*
 * Shows room monitoring log records to signed-in users in a Radzen data grid, with a search box, a
 * pending-only view, PDF export and dialogs for adding, editing and deleting rows.
 * OnInitializedAsync and Search fetch records through LANRAVEX_ChecklistService with the same text
 * filter. ShowPending fetches with a Remarks filter instead. Each of them assigns the shared
 * roomMonitoringLogs field that the grid binds to. BuildRenderTree builds the markup in code and
 * captures the grid into grid0, which Search, ShowPending, AddButtonClick and
 * GridDeleteButtonClick use to reset paging or reload. ExportClick reads the same shared list, so
 * a PDF reflects whichever query ran last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The page can only be opened by an authenticated user, and the route attribute maps it to its
    /// address with no route parameters.
    /// </summary>
    [Authorize]
    [Route("/room-monitoring-logs")]
    public class RoomMonitoringLogs : ComponentBase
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
        /// Supplies every record query, the delete call and the PDF bytes used by the handlers
        /// below.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService LANRAVEX_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Holds the current search text for the initial load and for Search. It starts empty and
        /// only Search replaces it, so after ShowPending it still holds the last value typed.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Runs on every input event from the search box, so each keystroke starts a fresh query.
        /// Paging is reset first, so the new result set is shown from its first page and not from a
        /// page index the shorter list may no longer have.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating the value turns a null Value into a string, so search is never null
            // when it is passed as the filter parameter.
            search = $"{args.Value}";

            await grid0.GoToPage(0);

            // The filter is an expression string in which @0 refers to the first entry of
            // FilterParameters. The typed text therefore travels as a parameter and is not spliced
            // into the expression. It tests ten string columns. ChecklistId, Location,
            // FrequencyInterval and TimeSlot are among them even though the grid hides them, so a
            // row can match on a value the user cannot see.
            roomMonitoringLogs = await LANRAVEX_ChecklistService.GetRoomMonitoringLogs(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.ReadingType.Contains(@0) || i.Location.Contains(@0) || i.RoomName.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.TimeSlot.Contains(@0) || i.Status.Contains(@0) || i.Remarks.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        /// <summary>
        /// The list the grid binds to. Each query method replaces it as a whole, and ExportClick
        /// reads it. It holds the result of the most recent query, independent of the page, sort or
        /// column filters shown in the grid.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog> roomMonitoringLogs;

        /// <summary>
        /// Assigned by the reference capture at the end of BuildRenderTree, so it is null until the
        /// first render has finished. The handlers that use it are reached only through controls on
        /// the rendered page.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog> grid0;
        /// <summary>
        /// Loads the first list with the same ten-column filter that Search uses, passing the
        /// initial search text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            roomMonitoringLogs = await LANRAVEX_ChecklistService.GetRoomMonitoringLogs(new Query
            {
                Filter = $@"i => i.ChecklistId.Contains(@0) || i.ReadingType.Contains(@0) || i.Location.Contains(@0) || i.RoomName.Contains(@0) || i.FrequencyInterval.Contains(@0) || i.TimeSlot.Contains(@0) || i.Status.Contains(@0) || i.Remarks.Contains(@0) || i.DoneBy.Contains(@0) || i.ReviewedBy.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // OpenAsync completes only when the dialog closes, so the reload below runs after the
            // user saves or cancels the new record.
            await DialogService.OpenAsync<AddRoomMonitoringLog>("Add RoomMonitoringLog", null, new DialogOptions { Resizable = false, Draggable = false });
            // Reload refreshes the grid from its bound Data. The roomMonitoringLogs field is not
            // refetched from the service in this method.
            await grid0.Reload();
        }

        /// <summary>
        /// Replaces the list with the records whose Remarks equal the exact text Pending. The
        /// search text is not part of this query, so the next keystroke in the search box replaces
        /// this list again with a text search.
        /// </summary>
        protected async Task ShowPending()
        {
            roomMonitoringLogs = await LANRAVEX_ChecklistService.GetRoomMonitoringLogs(new Query {
                Filter = $@"i => i.Remarks == ""Pending"""
        });
            // Here paging is reset after the new list is assigned, so the pending records are
            // shown starting from the first page.
            await grid0.GoToPage(0);
        }

        /// <summary>
        /// Opened by a double-click on a grid row. Only the record's Id is handed to the dialog, as
        /// a parameter named Id. The grid is not reloaded when this dialog closes.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog> args)
        {
            await DialogService.OpenAsync<EditRoomMonitoringLog>("Edit RoomMonitoringLog", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Called from the delete button of one row. The record comes from the lambda in the action
        /// column template, which binds each button to its own row.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog roomMonitoringLog)
        {
            try
            {
                // Confirm yields a nullable bool. Comparing with true makes a dismissed dialog,
                // which gives null, act the same as answering no.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_ChecklistService.DeleteRoomMonitoringLog(id:roomMonitoringLog.Id);
                    // Only a non-null result from the delete call leads to a grid reload. A null
                    // result leaves the grid as it is and shows no message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm dialog, the delete call or the reload ends here.
                // The exception itself is discarded, and the user sees only this generic error
                // notification.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete RoomMonitoringLog"
                });
            }
        }

        /// <summary>
        /// Exports the whole current list and not only the visible page. For example, with 45
        /// records in roomMonitoringLogs and a page size of 10, the PDF receives all 45.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // ToList enumerates the sequence once, so the emptiness check and the export work on
            // the same materialised rows.
            var data = roomMonitoringLogs?.ToList();
            // When nothing is loaded or the last query returned no rows, the click ends here
            // without any message.
            if (data == null || !data.Any())
            {
                return;
            }

            // Only the item whose Value is pdf is handled. A null item, thanks to the
            // null-conditional access, or any other value falls through and does nothing.
            if (args?.Value == "pdf")
            {
                var pdfBytes = LANRAVEX_ChecklistService.ExportRoomMonitoringLogsToPDF(data);
                // JS interop serialises its arguments, so the bytes are sent to the browser as a
                // Base64 string. The named script function receives the file name and the encoded
                // content to start the download.
                var base64 = Convert.ToBase64String(pdfBytes);
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64", "RoomMonitoringReport.pdf", base64);
            }
        }

        /// <summary>
        /// Builds the page markup in code instead of from a template. Each call site carries a
        /// constant sequence number that the renderer uses to match elements between renders. Edits
        /// should give new calls unique numbers and leave existing ones unchanged.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "RoomMonitoringLogs");
            }));
            builder.CloseComponent();

            // The outer stack holds three children in order: the header row with the title and
            // buttons, the search box, and the row containing the grid.
            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenRow>(6);
                stackBuilder.AddComponentParameter(7, "AlignItems", AlignItems.Center);
                stackBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(headerRowBuilder =>
                {
                    headerRowBuilder.OpenComponent<RadzenColumn>(9);
                    headerRowBuilder.AddComponentParameter(10, "Size", (int?)12);
                    headerRowBuilder.AddComponentParameter(11, "SizeMD", (int?)6);
                    headerRowBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumnBuilder =>
                    {
                        titleColumnBuilder.OpenComponent<RadzenText>(13);
                        titleColumnBuilder.AddComponentParameter(14, "Text", "Room Monitoring Logs");
                        titleColumnBuilder.AddComponentParameter(15, "TextStyle", TextStyle.H5);
                        titleColumnBuilder.AddComponentParameter(16, "TagName", TagName.H1);
                        titleColumnBuilder.AddComponentParameter(17, "Style", "margin: 0");
                        titleColumnBuilder.CloseComponent();
                    }));
                    headerRowBuilder.CloseComponent();

                    headerRowBuilder.OpenComponent<RadzenColumn>(19);
                    headerRowBuilder.AddComponentParameter(20, "Size", (int?)12);
                    headerRowBuilder.AddComponentParameter(21, "SizeMD", (int?)6);
                    headerRowBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumnBuilder =>
                    {
                        buttonColumnBuilder.OpenComponent<RadzenStack>(23);
                        buttonColumnBuilder.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                        buttonColumnBuilder.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                        buttonColumnBuilder.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                        buttonColumnBuilder.AddComponentParameter(27, "Gap", "0.5rem");
                        buttonColumnBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(buttonStackBuilder =>
                        {
                            buttonStackBuilder.OpenComponent<RadzenSplitButton>(29);
                            buttonStackBuilder.AddComponentParameter(30, "Icon", "get_app");
                            buttonStackBuilder.AddComponentParameter(31, "Text", "Export");
                            // The callback receives the split button item that was chosen, and
                            // ExportClick decides what to do from that item's Value.
                            buttonStackBuilder.AddComponentParameter(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttonStackBuilder.AddComponentParameter(33, "Variant", Variant.Flat);
                            buttonStackBuilder.AddComponentParameter(34, "Shade", Shade.Lighter);
                            buttonStackBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(splitButtonBuilder =>
                            {
                                splitButtonBuilder.OpenComponent<RadzenSplitButtonItem>(36);
                                splitButtonBuilder.AddComponentParameter(37, "Text", "PDF");
                                // This is the exact string that ExportClick compares against.
                                // Changing it here without changing it there would turn the PDF
                                // item into a no-op.
                                splitButtonBuilder.AddComponentParameter(38, "Value", "pdf");
                                splitButtonBuilder.CloseComponent();
                            }));
                            buttonStackBuilder.CloseComponent();

                            buttonStackBuilder.OpenComponent<RadzenButton>(40);
                            buttonStackBuilder.AddComponentParameter(41, "Icon", "work_history");
                            buttonStackBuilder.AddComponentParameter(42, "Text", "Pending");
                            buttonStackBuilder.AddComponentParameter(43, "Variant", Variant.Flat);
                            // ShowPending takes no parameters, so the factory overload for a
                            // parameterless handler is used and the mouse event is dropped.
                            buttonStackBuilder.AddComponentParameter(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
                            buttonStackBuilder.CloseComponent();

                            buttonStackBuilder.OpenComponent<RadzenButton>(46);
                            buttonStackBuilder.AddComponentParameter(47, "Icon", "add_circle_outline");
                            buttonStackBuilder.AddComponentParameter(48, "Text", "Add");
                            buttonStackBuilder.AddComponentParameter(49, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttonStackBuilder.AddComponentParameter(50, "Variant", Variant.Flat);
                            buttonStackBuilder.CloseComponent();
                        }));
                        buttonColumnBuilder.CloseComponent();
                    }));
                    headerRowBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenTextBox>(52);
                stackBuilder.AddComponentParameter(53, "Placeholder", "Search ...");
                stackBuilder.AddComponentParameter(54, "Style", "display: block; width: 100%; border-radius: 20px");
                // Passed as the input event, so Search runs on each keystroke rather than only
                // when the box loses focus.
                stackBuilder.AddComponentParameter(55, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stackBuilder.AddComponentParameter(56, "aria-label", "Search by all string columns");
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenRow>(58);
                stackBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(gridRowBuilder =>
                {
                    gridRowBuilder.OpenComponent<RadzenColumn>(60);
                    gridRowBuilder.AddComponentParameter(61, "SizeMD", (int?)12);
                    gridRowBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(gridColumnBuilder =>
                    {
                        gridColumnBuilder.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(63);
                        gridColumnBuilder.AddComponentParameter(64, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumnBuilder.AddComponentParameter(65, "ColumnWidth", "200px");
                        gridColumnBuilder.AddComponentParameter(66, "AllowFiltering", true);
                        gridColumnBuilder.AddComponentParameter(67, "AllowPaging", true);
                        gridColumnBuilder.AddComponentParameter(68, "AllowSorting", true);
                        gridColumnBuilder.AddComponentParameter(69, "ShowPagingSummary", true);
                        gridColumnBuilder.AddComponentParameter(70, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // The grid is bound to the shared list. After a query method reassigns
                        // roomMonitoringLogs, the next render hands the grid the new sequence.
                        gridColumnBuilder.AddComponentParameter(71, "Data", roomMonitoringLogs);
                        // A double-click on a row opens the edit dialog for that record. No
                        // single-click row handler is set.
                        gridColumnBuilder.AddComponentParameter(72, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(this, EditRow));
                        gridColumnBuilder.AddAttribute(73, "Columns", (RenderFragment)(columnsBuilder =>
                        {
                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(74);
                            columnsBuilder.AddComponentParameter(75, "Property", "Id");
                            columnsBuilder.AddComponentParameter(76, "Title", "Id");
                            columnsBuilder.AddComponentParameter(77, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(79);
                            columnsBuilder.AddComponentParameter(80, "Property", "ChecklistId");
                            columnsBuilder.AddComponentParameter(81, "Title", "Checklist Id");
                            columnsBuilder.AddComponentParameter(82, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(84);
                            columnsBuilder.AddComponentParameter(85, "Property", "LogDate");
                            columnsBuilder.AddComponentParameter(86, "Title", "Log Date");
                            columnsBuilder.AddComponentParameter(87, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(89);
                            columnsBuilder.AddComponentParameter(90, "Property", "ReadingType");
                            columnsBuilder.AddComponentParameter(91, "Title", "Reading Type");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(93);
                            columnsBuilder.AddComponentParameter(94, "Property", "Location");
                            columnsBuilder.AddComponentParameter(95, "Title", "Location");
                            columnsBuilder.AddComponentParameter(96, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(98);
                            columnsBuilder.AddComponentParameter(99, "Property", "RoomName");
                            columnsBuilder.AddComponentParameter(100, "Title", "Room Name");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(102);
                            columnsBuilder.AddComponentParameter(103, "Property", "FrequencyInterval");
                            columnsBuilder.AddComponentParameter(104, "Title", "Frequency Interval");
                            columnsBuilder.AddComponentParameter(105, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(107);
                            columnsBuilder.AddComponentParameter(108, "Property", "TimeSlot");
                            columnsBuilder.AddComponentParameter(109, "Title", "Time Slot");
                            columnsBuilder.AddComponentParameter(110, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(112);
                            columnsBuilder.AddComponentParameter(113, "Property", "ReadingTime");
                            columnsBuilder.AddComponentParameter(114, "Title", "Reading Time");
                            columnsBuilder.AddComponentParameter(115, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(117);
                            columnsBuilder.AddComponentParameter(118, "Property", "Status");
                            columnsBuilder.AddComponentParameter(119, "Title", "Status");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(121);
                            // A template column with no Property. The cell shows RoomTemp in green
                            // when it lies between 21 and 25 inclusive, and in red otherwise. For
                            // example, 21 and 25 are green, while 20 and 26 are red.
                            columnsBuilder.AddComponentParameter(122, "Title", "Room Temp");
                            columnsBuilder.AddAttribute(123, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>)(data => cellBuilder =>
                            {
                                int minRoomTemp = 21;
                                int maxRoomTemp = 25;
                                cellBuilder.OpenElement(124, "span");
                                cellBuilder.AddAttribute(125, "style", "color:" + (data.RoomTemp >= minRoomTemp && data.RoomTemp <= maxRoomTemp ? "green" : "red"));
                                cellBuilder.AddContent(126, data.RoomTemp);
                                cellBuilder.CloseElement();
                            }));
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(128);
                            columnsBuilder.AddComponentParameter(129, "Property", "AvgTemp");
                            columnsBuilder.AddComponentParameter(130, "Title", "Avg Temp");
                            columnsBuilder.AddComponentParameter(131, "Visible", false);
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(133);
                            columnsBuilder.AddComponentParameter(134, "Title", "Compressed Air Pressure");
                            columnsBuilder.AddAttribute(135, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>)(data => cellBuilder =>
                            {
                                int minAirPressure = 100;
                                int maxAirPressure = 110;
                                cellBuilder.OpenElement(136, "span");
                                // The same inclusive band check is applied to the pressure value.
                                // 100 and 110 are green, while 99 and 111 are red.
                                cellBuilder.AddAttribute(137, "style", "color:" + (data.CompressedAirPressure >= minAirPressure && data.CompressedAirPressure <= maxAirPressure ? "green" : "red"));
                                cellBuilder.AddContent(138, data.CompressedAirPressure);
                                cellBuilder.CloseElement();
                            }));
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(140);
                            columnsBuilder.AddComponentParameter(141, "Title", "Nitrogen Pressure");
                            columnsBuilder.AddAttribute(142, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>)(data => cellBuilder =>
                            {
                                int expectedNitrogenPressure = 60;
                                cellBuilder.OpenElement(143, "span");
                                // This is an exact equality test rather than a band, so only a
                                // value equal to 60 is green. Both 59 and 61 are red.
                                cellBuilder.AddAttribute(144, "style", "color:" + (data.NitrogenPressure == expectedNitrogenPressure ? "green" : "red"));
                                cellBuilder.AddContent(145, data.NitrogenPressure);
                                cellBuilder.CloseElement();
                            }));
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(147);
                            columnsBuilder.AddComponentParameter(148, "Property", "Remarks");
                            columnsBuilder.AddComponentParameter(149, "Title", "Remarks");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(151);
                            columnsBuilder.AddComponentParameter(152, "Property", "DoneBy");
                            columnsBuilder.AddComponentParameter(153, "Title", "Done By");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(155);
                            columnsBuilder.AddComponentParameter(156, "Property", "DoneDate");
                            columnsBuilder.AddComponentParameter(157, "Title", "Done Date");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(159);
                            columnsBuilder.AddComponentParameter(160, "Property", "ReviewedBy");
                            columnsBuilder.AddComponentParameter(161, "Title", "Reviewed By");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(163);
                            columnsBuilder.AddComponentParameter(164, "Property", "ReviewedDate");
                            columnsBuilder.AddComponentParameter(165, "Title", "Reviewed Date");
                            columnsBuilder.CloseComponent();

                            columnsBuilder.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>>(167);
                            // An action column with no bound Property, so filtering and sorting
                            // are switched off for it.
                            columnsBuilder.AddComponentParameter(168, "Filterable", false);
                            columnsBuilder.AddComponentParameter(169, "Sortable", false);
                            columnsBuilder.AddComponentParameter(170, "Width", "70px");
                            columnsBuilder.AddComponentParameter(171, "TextAlign", TextAlign.Center);
                            columnsBuilder.AddAttribute(172, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>)(roomMonitoringLog => cellBuilder =>
                            {
                                cellBuilder.OpenComponent<RadzenButton>(173);
                                cellBuilder.AddComponentParameter(174, "ButtonStyle", ButtonStyle.Danger);
                                cellBuilder.AddComponentParameter(175, "Icon", "delete");
                                cellBuilder.AddComponentParameter(176, "Size", ButtonSize.Medium);
                                cellBuilder.AddComponentParameter(177, "Shade", Shade.Lighter);
                                cellBuilder.AddComponentParameter(178, "Variant", Variant.Flat);
                                // The lambda closes over this row's record, so each button passes
                                // its own row to GridDeleteButtonClick.
                                cellBuilder.AddComponentParameter(179, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, roomMonitoringLog)));
                                // Stops the click from bubbling to the grid row, so pressing
                                // delete does not also trigger the row's own click handling.
                                cellBuilder.AddEventStopPropagationAttribute(180, "onclick", true);
                                cellBuilder.CloseComponent();
                            }));
                            columnsBuilder.CloseComponent();
                        }));
                        // Stores the grid instance into grid0 after render. Search, ShowPending,
                        // AddButtonClick and GridDeleteButtonClick depend on this assignment for
                        // paging and reload.
                        gridColumnBuilder.AddComponentReferenceCapture(181, value =>
                        {
                            grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog>)value;
                        });
                        gridColumnBuilder.CloseComponent();
                    }));
                    gridRowBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
