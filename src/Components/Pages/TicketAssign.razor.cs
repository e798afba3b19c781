/*
 * Shows signed-in users a Radzen data grid of tickets whose status is Assigned, Open or On Hold,
 * building the page by hand through RenderTreeBuilder rather than Razor markup. OnInitializedAsync
 * loads the first list, and each input in the search box calls Search. Search runs the same status
 * filter plus a text match over several columns, then sends the grid back to page 0. The grid
 * instance is captured into grid0 during rendering, and both Search and the delete handler use it,
 * so they depend on a render having happened first. A row double-click opens the edit page, the
 * print button opens a TicketView dialog, and the delete button asks for confirmation, deletes
 * through the service and reloads the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

using BriviTro.Data;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/ticket-assign")]
    public class TicketAssign : ComponentBase
    {
        /// <summary>
        /// Holds the current grid data and is null until the first query in OnInitializedAsync
        /// finishes, so the first render can pass null as the grid's Data. Search replaces it as a
        /// whole, and the next render hands the new sequence to the grid.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_TICKET.Ticket> tickets;

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the first
        /// render completes. Search and GridDeleteButtonClick call it without a null check.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket> grid0;

        protected string search = "";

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
        public AOL_TICKETService AOL_TICKETService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The filter is a dynamic LINQ string in which @0 refers to FilterParameters[0], the
            // status array. Only tickets whose TicketStatus equals one of the three strings are
            // returned, and any other status is left out of the page entirely.
            tickets = await AOL_TICKETService.GetTickets(
                new Query
                {
                    Filter = $@"i => @0.Contains(i.TicketStatus)",
                    FilterParameters = new object[]
                        { new string[] { "Assigned", "Open", "On Hold" } }
                });
        }
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string, so the filter
            // below always receives a string rather than null.
            search = $"{args.Value}";

            // Placeholders are positional: @0 is the search text and @1 is the status array, so
            // reordering FilterParameters would swap their meanings. The status test is ANDed with
            // an OR over seven text columns, so a ticket is kept when its status is in the list
            // and any one of those columns contains the text. For example, a search for "HVAC"
            // keeps an Open ticket whose WorkType contains it even if no other column does.
            // Columns such as SiteName and WorkDescription are not searched.
            tickets = await AOL_TICKETService.GetTickets(
                new Query
                {
                    Filter = $@"i =>
                @1.Contains(i.TicketStatus) &&
                (
                    i.TicketNumber.Contains(@0) ||
                    i.ContactPerson.Contains(@0) ||
                    i.ContactNumber.Contains(@0) ||
                    i.WorkType.Contains(@0) ||
                    i.WorkLocation.Contains(@0) ||
                    i.Priority.Contains(@0) ||
                    i.DepartmentName.Contains(@0)
                )",
                    FilterParameters = new object[] { search, new string[] { "Assigned", "Open", "On Hold" } }
                }
            );

            // The new result set may have fewer pages than the page the user was on. With a page
            // size of 10, a user on page 3 whose search yields 8 rows would otherwise be left past
            // the end of the data.
            await grid0.GoToPage(0);
        }

        protected void EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_TICKET.Ticket> args)
        {
            // Runs from the grid's RowDoubleClick, and the ticket Id becomes a route segment of
            // the edit page.
            NavigationManager.NavigateTo($"/edit-ticket/{args.Data.Id}");
        }

        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
            // Opens TicketView as a dialog with an empty title, passing the ticket's Id as the
            // component parameter named Id. Because OpenAsync is awaited, the handler completes
            // only when the dialog is closed.
            await DialogService.OpenAsync<TicketView>("", 
                 new Dictionary<string, object>() { { "Id", ticket.Id } },
                 new DialogOptions(){ Width = "720px", Draggable = true }
            );
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
            try
            {
                // Confirm yields a nullable bool. Comparing it with true treats a dismissed
                // dialog, which gives null, the same as No, so nothing is deleted.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteTicketResult = await AOL_TICKETService.DeleteTicket(ticket.Id);
                    // A null result from DeleteTicket skips the reload, so the grid is refreshed
                    // only when the service returns an object.
                    if (deleteTicketResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm dialog, the delete call or the reload ends up
                // here and is shown as one generic notification. The exception itself is neither
                // logged nor rethrown.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete Ticket"
                });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every sequence number is a literal that must stay the same for its position from one
            // render to the next. Blazor's diff matches frames across renders by these numbers, so
            // changing them between renders makes it rebuild components instead of updating them.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TicketAssign")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(8);
                    row.AddAttribute(9, "Size", 12);
                    row.AddAttribute(10, "SizeMD", 6);
                    row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenText>(12);
                        column.AddAttribute(13, "Text", "Tickets");
                        column.AddAttribute(14, "TextStyle", TextStyle.H5);
                        column.AddAttribute(15, "TagName", TagName.H1);
                        column.AddAttribute(16, "Style", "margin: 0");
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(17);
                    row.AddAttribute(18, "Size", 12);
                    row.AddAttribute(19, "SizeMD", 6);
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
                            buttons.AddAttribute(30, "Variant", Variant.Flat);
                            buttons.AddAttribute(31, "Shade", Shade.Lighter);
                            buttons.AddAttribute(32, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(33);
                                items.AddAttribute(34, "Text", "Excel");
                                items.AddAttribute(35, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddAttribute(37, "Text", "CSV");
                                items.AddAttribute(38, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(39);
                            buttons.AddAttribute(40, "Icon", "add_circle_outline");
                            buttons.AddAttribute(41, "Text", "Add");
                            buttons.AddAttribute(42, "Variant", Variant.Flat);
                            buttons.AddAttribute(43, "Visible", false);
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();

                // Search is bound to oninput through an EventCallback created with this component
                // as receiver. It therefore runs on every input event, and each keystroke issues a
                // new query before the component re-renders.
                stack.OpenComponent<RadzenTextBox>(44);
                stack.AddAttribute(45, "Placeholder", "Search ...");
                stack.AddAttribute(46, "Style", "display: block; width: 100%; border-radius: 25px");
                stack.AddAttribute(47, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(48, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(49);
                stack.AddAttribute(50, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(51);
                    row.AddAttribute(52, "SizeMD", 12);
                    row.AddAttribute(53, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(54);
                        column.AddAttribute(55, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        column.AddAttribute(56, "ColumnWidth", "200px");
                        column.AddAttribute(57, "AllowFiltering", true);
                        column.AddAttribute(58, "FilterMode", FilterMode.SimpleWithMenu);
                        column.AddAttribute(59, "AllowPaging", true);
                        column.AddAttribute(60, "AllowSorting", true);
                        column.AddAttribute(61, "ShowPagingSummary", true);
                        column.AddAttribute(62, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Data is read from the field at render time. After OnInitializedAsync or
                        // Search assigns tickets, the following render passes the new collection
                        // here.
                        column.AddAttribute(63, "Data", tickets);
                        // Double-clicking a row opens the edit page. The print and delete buttons
                        // stop their clicks from propagating, so those clicks do not reach the
                        // row.
                        column.AddAttribute(64, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(this, EditRow));
                        // BuildColumns supplies the columns as a separate fragment, and its
                        // sequence numbers start again at 0.
                        column.AddAttribute(65, "Columns", (RenderFragment)(columns => BuildColumns(columns)));
                        // Stores the grid instance in grid0 once it is created, which is how
                        // Search and the delete handler reach GoToPage and Reload.
                        column.AddComponentReferenceCapture(66, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder columns)
        {
            // Each tuple gives a Ticket property that the grid binds by name, its header text, and
            // whether the column starts shown. The order of the tuples is the column order. Ten of
            // these columns are shown, and the rest are added but hidden.
            var leadingColumns = new (string Property, string Title, bool Visible)[]
            {
                ("Id", "Id", false),
                ("TicketNumber", "Ticket Number", true),
                ("LoggedBy", "Logged By", false),
                ("CreatedAt", "Created At", false),
                ("UpdatedAt", "Updated At", false),
                ("ContactPerson", "Contact Person", false),
                ("ContactNumber", "Contact Number", false),
                ("SiteName", "Site Name", false),
                ("WorkType", "Work Type", true),
                ("WorkLocation", "Work Location", true),
                ("EquipmentId", "Equipment Id", true),
                ("EquipmentMake", "Equipment Make", false),
                ("EquipmentModel", "Equipment Model", false),
                ("WorkPermitRequired", "Work Permit Required", false),
                ("WorkPermitReferenceNumber", "Work Permit Reference Number", false),
                ("WorkPermitAttachmentFileName", "Work Permit Attachment File Name", false),
                ("Ccfrequired", "Ccfrequired", false),
                ("CcfreferenceNumber", "Ccfreference Number", false),
                ("CcfattachmentFileName", "Ccfattachment File Name", false),
                ("Priority", "Priority", true),
                ("DepartmentName", "Department Name", true),
                ("TicketTitle", "Ticket Title", false),
                ("WorkDescription", "Work Description", true),
                ("TargetCompletionDate", "Target Completion Date", true),
                ("ClearanceStatus", "Clearance Status", false),
                ("ClearanceDateTime", "Clearance Date Time", false),
                ("TicketStatus", "Ticket Status", true),
                ("ReopenOption", "Reopen Option", false),
                ("AssignedTo", "Assigned To", false),
                ("WorkStartTime", "Work Start Time", false),
                ("WorkCompletionRemarks", "Work Completion Remarks", true),
                ("HoldRemarks", "Hold Remarks", false),
                ("ResolutionSummary", "Resolution Summary", false)
            };

            // These columns are placed after the Location column, and all of them start hidden.
            var trailingColumns = new (string Property, string Title, bool Visible)[]
            {
                ("WorkEndTime", "Work End Time", false),
                ("CompletedDate", "Completed Date", false),
                ("AttachmentFileName", "Attachment File Name", false),
                ("Commands", "Commands", false),
                ("SparesUsed", "Spares Used", false),
                ("ItemCodeOrItemName", "Item Code Or Item Name", false),
                ("SpareDescription", "Spare Description", false),
                ("SpareQuantity", "Spare Quantity", false),
                ("SpareCost", "Spare Cost", false)
            };

            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(0);
            columns.AddAttribute(1, "Title", "View/Print");
            columns.AddAttribute(2, "Filterable", false);
            columns.AddAttribute(3, "Sortable", false);
            columns.AddAttribute(4, "Width", "100px");
            columns.AddAttribute(5, "TextAlign", TextAlign.Center);
            // Template is a RenderFragment<Ticket>, so this lambda runs once per row and captures
            // that row's ticket in the click handler.
            columns.AddAttribute(6, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_TICKET.Ticket>)(ticket => button =>
            {
                button.OpenComponent<RadzenButton>(7);
                button.AddAttribute(8, "ButtonStyle", ButtonStyle.Primary);
                button.AddAttribute(9, "Icon", "print");
                button.AddAttribute(10, "Size", ButtonSize.Medium);
                button.AddAttribute(11, "Shade", Shade.Lighter);
                button.AddAttribute(12, "Variant", Variant.Flat);
                button.AddAttribute(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(args, ticket)));
                // Stops the click from bubbling up to the row, so pressing the button does not
                // also reach the grid's row events.
                button.AddEventStopPropagationAttribute(14, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();

            // AddColumn always uses sequence numbers 0 to 3, which would collide with this
            // method's own numbers. The region opens a separate sequence space, so the numbers
            // repeated inside the loop are valid and each column keeps a stable position.
            columns.OpenRegion(15);
            foreach (var column in leadingColumns)
            {
                AddColumn(columns, column.Property, column.Title, column.Visible);
            }
            columns.CloseRegion();

            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(16);
            columns.AddAttribute(17, "Title", "Location");
            columns.AddAttribute(18, "Width", "220px");
            // Treats AdditionalRemarks as a place description and turns it into a Google Maps
            // search link. Uri.EscapeDataString encodes the value, so "Gate 3 & Yard" becomes
            // "Gate%203%20%26%20Yard" and spaces or ampersands cannot break the query string. A
            // null or empty value produces an empty cell.
            columns.AddAttribute(19, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_TICKET.Ticket>)(ticket => link =>
            {
                if (!string.IsNullOrEmpty(ticket.AdditionalRemarks))
                {
                    link.OpenElement(20, "a");
                    link.AddAttribute(21, "href", "https://www.google.com/maps/search/?api=1&query=" + Uri.EscapeDataString(ticket.AdditionalRemarks));
                    link.AddAttribute(22, "target", "_blank");
                    link.AddAttribute(23, "style", "color:#0d6efd;text-decoration:underline;");
                    link.AddContent(24, ticket.AdditionalRemarks);
                    link.CloseElement();
                }
            }));
            columns.CloseComponent();

            // A second region, for the same reason as the first. Its own sequence number keeps the
            // frames of the two loops apart.
            columns.OpenRegion(25);
            foreach (var column in trailingColumns)
            {
                AddColumn(columns, column.Property, column.Title, column.Visible);
            }
            columns.CloseRegion();

            // Adds a delete column with no title. Each row's button sends its click to
            // GridDeleteButtonClick with that row's ticket and, like the print button, keeps the
            // click from reaching the row.
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(26);
            columns.AddAttribute(27, "Filterable", false);
            columns.AddAttribute(28, "Sortable", false);
            columns.AddAttribute(29, "Width", "70px");
            columns.AddAttribute(30, "TextAlign", TextAlign.Center);
            columns.AddAttribute(31, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_TICKET.Ticket>)(ticket => button =>
            {
                button.OpenComponent<RadzenButton>(32);
                button.AddAttribute(33, "ButtonStyle", ButtonStyle.Danger);
                button.AddAttribute(34, "Icon", "delete");
                button.AddAttribute(35, "Size", ButtonSize.Medium);
                button.AddAttribute(36, "Shade", Shade.Lighter);
                button.AddAttribute(37, "Variant", Variant.Flat);
                button.AddAttribute(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, ticket)));
                button.AddEventStopPropagationAttribute(39, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Adds one bound column, and sets Visible only when it is false, so shown columns use the
        /// grid's default. Shown columns skip sequence 3, which is allowed because the numbers that
        /// remain still increase.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, string property, string title, bool visible)
        {
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(0);
            columns.AddAttribute(1, "Property", property);
            columns.AddAttribute(2, "Title", title);
            if (!visible)
            {
                columns.AddAttribute(3, "Visible", false);
            }
            columns.CloseComponent();
        }
    }
}
