/*
 * Shows the signed-in user's own tickets in a Radzen data grid, optionally narrowed to one ticket
 * status by the "filter" query value. On initialization it loads tickets through the injected
 * ticket service, using a dynamic LINQ filter string with positional parameters: @0 is the user
 * name and @1 is the status. Typing in the search box runs Search, which rebuilds the filter from
 * the same status choice plus a substring match over eight string columns. Search then reloads the
 * tickets and sends the grid back to its first page, using the grid reference captured during
 * rendering. The page's markup is built in code: a header row, the search box, and the grid, whose
 * data columns come from the ticketColumns table.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriviTro.Models.LANRAVEX_TICKET;
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages
{
    [Route("/tickets-user-grid")]
    [Authorize]
    public class TicketsUserGrid : ComponentBase
    {
        /// <summary>
        /// Current result set, passed to the grid as Data in BuildGrid, so each reassignment in
        /// OnInitializedAsync or Search appears on the next render; it is null until the first load
        /// completes.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_TICKET.Ticket> tickets;
        protected string search = "";

        /// <summary>
        /// Each entry becomes one grid column in array order: Property must name a Ticket member,
        /// Title is the header text, and Visible false hides the column at first. Seven entries
        /// start visible: TicketNumber, CreatedAt, WorkType, EquipmentId, Priority, WorkDescription
        /// and TicketStatus.
        /// </summary>
        static readonly (string Property, string Title, bool Visible)[] ticketColumns =
        {
            ("Id", "Id", false),
            ("TicketNumber", "Ticket Number", true),
            ("LoggedBy", "Logged By", false),
            ("CreatedAt", "Created At", true),
            ("UpdatedAt", "Updated At", false),
            ("ContactPerson", "Contact Person", false),
            ("ContactNumber", "Contact Number", false),
            ("SiteName", "Site Name", false),
            ("WorkType", "Work Type", true),
            ("WorkLocation", "Work Location", false),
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
            ("DepartmentName", "Department Name", false),
            ("TicketTitle", "Ticket Title", false),
            ("WorkDescription", "Work Description", true),
            ("TargetCompletionDate", "Target Completion Date", false),
            ("ClearanceStatus", "Clearance Status", false),
            ("ClearanceDateTime", "Clearance Date Time", false),
            ("TicketStatus", "Ticket Status", true),
            ("ReopenOption", "Reopen Option", false),
            ("AssignedTo", "Assigned To", false),
            ("WorkStartTime", "Work Start Time", false),
            ("WorkCompletionRemarks", "Work Completion Remarks", false),
            ("HoldRemarks", "Hold Remarks", false),
            ("ResolutionSummary", "Resolution Summary", false),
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
        public AOL_TICKETService LANRAVEX_TICKETService { get; set; }

        /// <summary>
        /// Only "Open", "On Hold", "Rejected" and the lower-case "closed" are recognized, and
        /// "closed" maps to the stored status "Closed"; any other value, or none, lists all of the
        /// user's tickets.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }
        [Parameter]
        [SupplyParameterFromQuery]
        public string user { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Opens the view page for the clicked row's ticket by its Id; the mouse arguments are not
        /// read.
        /// </summary>
        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
        NavigationManager.NavigateTo($"/ticket-view/{ticket.Id}");
        }

        protected async Task Search(ChangeEventArgs args)
        {
            search = args.Value?.ToString();
            string ticketStatusExp=null;
            // Repeats the status mapping in OnInitializedAsync, but writes the status into the
            // expression as a literal so that @1 stays free for the search text; for example,
            // filter "closed" gives i.TicketStatus == "Closed".
            switch (filter)
            {
                case "Open":
                    ticketStatusExp = "i.TicketStatus == \"Open\"";
                    break;
                case "Rejected":
                    ticketStatusExp = "i.TicketStatus == \"Rejected\"";
                    break;
                case "On Hold":
                    ticketStatusExp = "i.TicketStatus == \"On Hold\"";
                    break;
                case "closed":
                    ticketStatusExp = "i.TicketStatus == \"Closed\"";
                    break;
            }

            // Raw string literal of OR'd tests, each checking whether one column contains the
            // search text @1, so a ticket is kept if any of them matches; an empty search text
            // matches any non-null string, since Contains("") is true.
            string orExp = """
                i.TicketNumber.Contains(@1) ||
                i.ContactPerson.Contains(@1) ||
                i.ContactNumber.Contains(@1) ||
                i.WorkType.Contains(@1) ||
                i.WorkLocation.Contains(@1) ||
                i.Priority.Contains(@1) ||
                i.DepartmentName.Contains(@1) ||
                i.TicketStatus.Contains(@1)
            """;

            string filterExp;
            // The parentheses around orExp are required, because && binds tighter than ||: without
            // them, the trailing OR tests would stand alone and match tickets logged by other
            // users.
            if (String.IsNullOrEmpty(ticketStatusExp))
                filterExp = $"i => i.LoggedBy == @0 && ({orExp})";
            else
                filterExp = $"i => i.LoggedBy == @0 && {ticketStatusExp} && ({orExp})";
            // Parameter order must match the placeholders: the user name is @0 and the search text
            // is @1.
            tickets = await LANRAVEX_TICKETService.GetTickets(new Query 
            { Filter = filterExp, 
                FilterParameters = new object[] { Security.User?.Name, search } });
            // Returns to page 0 so a smaller result set does not leave the grid past its last
            // page; grid0 is set by the reference capture in BuildGrid, which happens on the first
            // render.
            await grid0.GoToPage(0);
        }

        protected override async Task OnInitializedAsync()
        {
            // Maps the query value to the stored status, for example "closed" to "Closed";
            // unmatched values give null, which selects the unfiltered query below.
            string ticketStatus = filter switch
            {
                "Open" => "Open",
                "On Hold" => "On Hold",
                "Rejected" => "Rejected",
                "closed" => "Closed",
                _ => null
            };
            if (string.IsNullOrEmpty(ticketStatus))
            {
                tickets = await LANRAVEX_TICKETService.GetTickets(new Query { Filter = "i => i.LoggedBy == @0", FilterParameters = new object[] { Security.User?.Name } });
            }
            else
            {
                // The status is passed as parameter @1 here, unlike Search, which inlines it
                // because @1 is taken there.
                tickets = await LANRAVEX_TICKETService.GetTickets(new Query { Filter = "i => i.LoggedBy == @0 && i.TicketStatus == @1", FilterParameters = new object[] { Security.User?.Name, ticketStatus } });
            }
        }

        /// <summary>
        /// Sequence numbers in these builder calls must stay literal and unchanged between renders,
        /// so that Blazor's diff can pair each frame with its earlier version.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TicketsUserGrid")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddComponentParameter(6, "AlignItems", AlignItems.Center);
                // Header content (title plus toolbar) comes from BuildHeader.
                stack.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddComponentParameter(9, "Placeholder", "Search ...");
                stack.AddComponentParameter(10, "Style", "display: block; width: 100%; border-radius: 25px");
                // Wired to oninput, so Search runs and queries the service on every keystroke
                // rather than when the box loses focus.
                stack.AddComponentParameter(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddComponentParameter(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddComponentParameter(16, "SizeMD", 12);
                    // The grid itself is built by BuildGrid inside a full-width column.
                    row.AddAttribute(17, "ChildContent", (RenderFragment)BuildGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Two columns that take the full row width on small screens (Size 12) and half each from
        /// the md breakpoint (SizeMD 6): the title on the left and a right-aligned toolbar on the
        /// right.
        /// </summary>
        void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddComponentParameter(1, "Size", 12);
            row.AddComponentParameter(2, "SizeMD", 6);
            row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddComponentParameter(5, "Text", "Tickets");
                column.AddComponentParameter(6, "TextStyle", TextStyle.H5);
                column.AddComponentParameter(7, "TagName", TagName.H1);
                column.AddComponentParameter(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(9);
            row.AddComponentParameter(10, "Size", 12);
            row.AddComponentParameter(11, "SizeMD", 6);
            row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddComponentParameter(14, "Orientation", Orientation.Horizontal);
                column.AddComponentParameter(15, "AlignItems", AlignItems.Center);
                column.AddComponentParameter(16, "JustifyContent", JustifyContent.End);
                column.AddComponentParameter(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", (RenderFragment)(toolbar =>
                {
                    // Export split button with one item, Excel, whose value is "xlsx".
                    toolbar.OpenComponent<RadzenSplitButton>(19);
                    toolbar.AddComponentParameter(20, "Icon", "get_app");
                    toolbar.AddComponentParameter(21, "Text", "Export");
                    toolbar.AddComponentParameter(22, "Variant", Variant.Flat);
                    toolbar.AddComponentParameter(23, "Shade", Shade.Lighter);
                    toolbar.AddAttribute(24, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(25);
                        items.AddComponentParameter(26, "Text", "Excel");
                        items.AddComponentParameter(27, "Value", "xlsx");
                        items.CloseComponent();
                    }));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<RadzenButton>(28);
                    toolbar.AddComponentParameter(29, "Icon", "add_circle_outline");
                    toolbar.AddComponentParameter(30, "Text", "Add");
                    toolbar.AddComponentParameter(31, "Variant", Variant.Flat);
                    // The Add button is rendered with Visible false, so it does not appear on the
                    // page.
                    toolbar.AddComponentParameter(32, "Visible", false);
                    toolbar.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(0);
            column.AddComponentParameter(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddComponentParameter(2, "ColumnWidth", "200px");
            column.AddComponentParameter(3, "AllowFiltering", true);
            column.AddComponentParameter(4, "FilterMode", FilterMode.SimpleWithMenu);
            column.AddComponentParameter(5, "AllowPaging", true);
            column.AddComponentParameter(6, "AllowSorting", true);
            column.AddComponentParameter(7, "ShowPagingSummary", true);
            column.AddComponentParameter(8, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Binds the current tickets sequence at render time; when Search replaces the field,
            // the next render hands the new sequence to the grid.
            column.AddComponentParameter(9, "Data", tickets);
            column.AddAttribute(10, "Columns", (RenderFragment)(columns =>
            {
                // Fixed leading column, neither filterable nor sortable, that holds a print button
                // for each row.
                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(11);
                columns.AddComponentParameter(12, "Title", "View/Print");
                columns.AddComponentParameter(13, "Filterable", false);
                columns.AddComponentParameter(14, "Sortable", false);
                columns.AddComponentParameter(15, "Width", "100px");
                columns.AddComponentParameter(16, "TextAlign", TextAlign.Center);
                columns.AddAttribute(17, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_TICKET.Ticket>)(ticket => cell =>
                {
                    cell.OpenComponent<RadzenButton>(18);
                    cell.AddComponentParameter(19, "ButtonStyle", ButtonStyle.Primary);
                    cell.AddComponentParameter(20, "Icon", "print");
                    cell.AddComponentParameter(21, "Size", ButtonSize.Medium);
                    cell.AddComponentParameter(22, "Shade", Shade.Lighter);
                    cell.AddComponentParameter(23, "Variant", Variant.Flat);
                    // The lambda captures this row's ticket, so each button opens its own ticket
                    // rather than the last one rendered.
                    cell.AddComponentParameter(24, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(args, ticket)));
                    // Stops the click from propagating to the enclosing grid row, so only the
                    // button's action runs.
                    cell.AddEventStopPropagationAttribute(25, "onclick", true);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                // Every column built in this loop reuses sequence numbers 26 to 29, which Blazor
                // allows for frames produced in a loop. Visible is set only for hidden columns;
                // visible ones keep the grid's default.
                foreach (var ticketColumn in ticketColumns)
                {
                    columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(26);
                    columns.AddComponentParameter(27, "Property", ticketColumn.Property);
                    columns.AddComponentParameter(28, "Title", ticketColumn.Title);
                    if (!ticketColumn.Visible)
                    {
                        columns.AddComponentParameter(29, "Visible", false);
                    }
                    columns.CloseComponent();
                }
            }));
            // Stores the rendered grid instance in grid0; Search depends on it for GoToPage.
            column.AddComponentReferenceCapture(30, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket>)value);
            column.CloseComponent();
        }
        /// <summary>
        /// Null until the grid has rendered once and the reference capture has run.
        /// </summary>
        RadzenDataGrid<BriviTro.Models.LANRAVEX_TICKET.Ticket> grid0;
    }
}
