/*
 * Lists tickets in a searchable, pageable grid for signed-in users at the /tickets route. Tickets
 * are first fetched from the ticket service, narrowed by ticket status when the `filter` query
 * value names one. ApplyDashboardFilters then narrows them in memory by the other query values.
 * The shared `tickets` field is what the grid shows and what export writes out; the search box,
 * delete and load all replace it. The render tree is built by hand, and `grid0` is captured during
 * rendering, so the grid calls in Search, add and delete depend on the page having rendered first.
 */
using BriviTro.Models.LANRAVEX_TICKET;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/tickets")]
    public class Tickets : ComponentBase
    {
        public Tickets()
        {
        }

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
        /// Every ticket load, delete and Excel export on this page goes through this service.
        /// </summary>
        [Inject]
        public AOL_TICKETService LANRAVEX_TICKETService { get; set; }
        /// <summary>
        /// Current result set: set by load and search, narrowed by ApplyDashboardFilters, trimmed
        /// on delete. It is passed to the grid as Data and is the source for export.
        /// </summary>
        protected IEnumerable<Ticket> tickets;

        /// <summary>
        /// Assigned by the reference capture in BuildGrid, so it stays null until the grid has
        /// rendered once.
        /// </summary>
        protected RadzenDataGrid<Ticket> grid0;
        protected string search = "";
        /// <summary>
        /// Rebuilds the fetch from the server on each keystroke rather than filtering the current
        /// list. The result then goes through the dashboard filters again, and the grid returns to
        /// its first page.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = args.Value?.ToString();

            // This local `status` hides the `status` query property inside this method. It comes
            // from `filter`, while ApplyDashboardFilters still reads the property. Only the
            // lowercase key "closed" selects Closed; any unlisted value gives null and adds no
            // status clause.
            var status = filter switch
            {
                "Open" => "i.TicketStatus == \"Open\"",
                "Rejected" => "i.TicketStatus == \"Rejected\"",
                "Assigned" => "i.TicketStatus == \"Assigned\"",
                "On Hold" => "i.TicketStatus == \"On Hold\"",
                "closed" => "i.TicketStatus == \"Closed\"",
                _ => null
            };

            // Dynamic LINQ text. The search term is bound through the @0 placeholder instead of
            // being pasted into the string. The interpolation prefix has no holes here, so the
            // text is fixed.
            var baseFilter = @$"
                i.TicketNumber.Contains(@0) ||
                i.ContactPerson.Contains(@0) ||
                i.ContactNumber.Contains(@0) ||
                i.WorkType.Contains(@0) ||
                i.WorkLocation.Contains(@0) ||
                i.Priority.Contains(@0) ||
                i.DepartmentName.Contains(@0) ||
                i.TicketStatus.Contains(@0)
            ";

            // The OR group is wrapped in parentheses so the status test applies to all of it. For
            // example, filter "Open" and the term "pump" give `i => i.TicketStatus == "Open" &&
            // (i.TicketNumber.Contains(@0) || ...)`, with @0 bound to "pump".
            var searchFilter = string.IsNullOrEmpty(status)
                ? $"i => {baseFilter}"
                : $"i => {status} && ({baseFilter})";

            tickets = await LANRAVEX_TICKETService.GetTickets(new Query()
            {
                Filter = searchFilter,
                FilterParameters = new object[] { search }
            });

            // Reapplied because the fetch above replaced `tickets` with a list that has none of
            // the dashboard filters.
            ApplyDashboardFilters();

            // Resets paging so a narrower result isn't shown from a page number that no longer
            // exists.
            await grid0.GoToPage(0);
        }

        /// <summary>
        /// Chooses a server-side status filter, both on load and in Search; the mapped values are
        /// listed in those switches.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }

        /// <summary>
        /// A dashboard status applied in memory by ApplyDashboardFilters. It can be a real status
        /// or one of the computed views "TicketOverdue" and "RepeatedBreakdowns".
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string? status { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? from { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public DateTime? to { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public string? location { get; set; }

        [Parameter]
        [SupplyParameterFromQuery]
        public string? department { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Runs once per component instance, so a later query-string change that reuses this
        /// instance does not refetch here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Same mapping as in Search, including the lowercase "closed" key. The mapped value is
            // bound as a parameter rather than written into the filter text.
            var statusValue = filter switch
            {
                "Open" => "Open",
                "On Hold" => "On Hold",
                "Rejected" => "Rejected",
                "Assigned" => "Assigned",
                "closed" => "Closed",
                _ => null
            };

            if (string.IsNullOrEmpty(statusValue))
            {
                // The filter "true" matches every row, so with no known status value all tickets
                // are loaded.
                tickets = await LANRAVEX_TICKETService.GetTickets(
                    new Query { Filter = "true" });
            }
            else
            {
                tickets = await LANRAVEX_TICKETService.GetTickets(new Query()
                {
                    Filter = $"i => i.TicketStatus == @0",
                    FilterParameters = new object[] { statusValue }
                });
            }

            ApplyDashboardFilters();
        }

        /// <summary>
        /// Narrows `tickets` in memory, in order: status, date range, location, department. Each
        /// step stacks another Where, so all given conditions must hold. With no dashboard value
        /// set it returns at once and leaves the list unchanged.
        /// </summary>
        private void ApplyDashboardFilters()
        {
            if (string.IsNullOrWhiteSpace(status)
                && from == null
                && to == null
                && string.IsNullOrWhiteSpace(location)
                && string.IsNullOrWhiteSpace(department))
                return;

            // Runs LINQ to Objects over the already fetched list, so these lambdas run locally and
            // not on the server.
            var query = tickets.AsQueryable();

            // STATUS FILTERS
            if (!string.IsNullOrWhiteSpace(status))
            {
                // A status value that matches none of the branches below adds no status condition.
                if (status == "Open")
                {
                    // Treat "Open" as open or assigned tickets
                    query = query.Where(x =>
                        x.TicketStatus == "Open" ||
                        x.TicketStatus == "Assigned");
                }

                if (status == "Closed")
                {
                    query = query.Where(x =>
                        x.TicketStatus == "Closed");
                }

                if (status == "On Hold")
                {
                    query = query.Where(x =>
                        x.TicketStatus == "On Hold");
                }

                // A ticket is overdue when it is neither Rejected nor Closed and is older than its
                // priority allows. For example, a ticket created 30 hours ago is overdue at High
                // (limit 24) but not at Medium (48) or Low (72). Priorities other than those three
                // never count as overdue.
                if (status == "TicketOverdue")
                {
                    var highCutoff = DateTime.Now.AddHours(-24);
                    var mediumCutoff = DateTime.Now.AddHours(-48);
                    var lowCutoff = DateTime.Now.AddHours(-72);

                    query = query.Where(x =>
                        x.TicketStatus != "Rejected" &&
                        x.TicketStatus != "Closed" &&
                        (
                            (x.Priority == "High" && x.CreatedAt <= highCutoff) ||
                            (x.Priority == "Medium" && x.CreatedAt <= mediumCutoff) ||
                            (x.Priority == "Low" && x.CreatedAt <= lowCutoff)
                        ));
                }

                // Keeps tickets whose EquipmentId occurs more than twice, that is at least three
                // times. The count runs over the query as it stands here, before the date,
                // location and department steps. So repeats are counted across all loaded tickets,
                // not only inside the chosen range.
                if (status == "RepeatedBreakdowns")
                {
                    var repeatedEquipmentIds = query
                        .Where(t => !string.IsNullOrEmpty(t.EquipmentId))
                        .GroupBy(t => t.EquipmentId)
                        .Where(g => g.Count() > 2)
                        .Select(g => g.Key)
                        .ToList();

                    // The ids are gathered into a list first, so the grouping is not re-evaluated
                    // for each ticket.
                    query = query.Where(t => repeatedEquipmentIds.Contains(t.EquipmentId));
                }
            }

            // DATE FILTERS
            if (from != null)
                query = query.Where(x => x.CreatedAt >= ((DateTime)from).Date);

            // Moves the end bound to midnight after `to` and compares with <, so every time on the
            // `to` day is included. A `to` of 15:00 on some day still admits a 23:59 ticket from
            // that day.
            if (to != null)
            {
                var toDate = ((DateTime)to).Date.AddDays(1);
                query = query.Where(x => x.CreatedAt < toDate);
            }

            // LOCATION FILTER
            if (!string.IsNullOrWhiteSpace(location))
            {
                // Exact, case-sensitive equality, unlike the substring matching used by Search.
                query = query.Where(x => x.WorkLocation == location);
            }

            // DEPARTMENT FILTER
            if (!string.IsNullOrWhiteSpace(department))
            {
                query = query.Where(x => x.DepartmentName == department);
            }

            // Materialises the stacked filters once, so the grid and export don't re-run them on
            // each enumeration.
            tickets = query.ToList();
        }



        /// <summary>
        /// Awaits the dialog until it closes, then reloads the grid so it reflects any ticket added
        /// there.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddTicket>("Add Ticket", null);
            await grid0.Reload();
        }

        /// <summary>
        /// Bound to the grid's RowDoubleClick; opens the edit page for the clicked row's Id.
        /// </summary>
        protected void EditRow(DataGridRowMouseEventArgs<Ticket> args)
        {
            NavigationManager.NavigateTo($"/edit-ticket/{args.Data.Id}");
        }

        /// <summary>
        /// Bound to the print button in each row; opens the view page for that row's ticket.
        /// </summary>
        protected async Task ReportButtonClick(MouseEventArgs args, Ticket ticket)
        {
            NavigationManager.NavigateTo($"/ticket-view/{ticket.Id}");
        }

        /// <summary>
        /// Asks for confirmation, deletes through the service, and removes the row locally instead
        /// of refetching. Any exception from the dialog or the service is shown as an error
        /// notification.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, Ticket ticket)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing with true treats a dismissed dialog
                // the same as "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_TICKETService.DeleteTicket(id: ticket.Id);

                    // A null result is taken as no deletion, and the local list is then left
                    // unchanged.
                    if (deleteResult != null)
                    {
                        tickets = tickets.Where(t => t.Id != ticket.Id).ToList();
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
                    Detail = "Unable to delete Ticket"
                });
            }
        }

        /// <summary>
        /// Exports `tickets` after the server and dashboard filters. The grid's own column filters,
        /// sorting and paging are not applied. The clicked item is not read, so every item produces
        /// the same .xlsx.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Export the currently filtered/displayed data to Excel
            var dataToExport = tickets?.ToList();
            if (dataToExport == null || !dataToExport.Any()) return;

            var excelData = await LANRAVEX_TICKETService.ExportTicketsToExcel(dataToExport);
            // Passes the file name, the spreadsheet MIME type and the bytes to a browser-side
            // `downloadFile` function.
            await JSRuntime.InvokeVoidAsync("downloadFile", "Tickets.xlsx",
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excelData);
        }

        /// <summary>
        /// Builds the markup in code. Sequence numbers must be fixed and increase within each
        /// builder or region, because the renderer's diffing matches frames by them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Tickets")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            // Page content is built in separate methods handed over as RenderFragments, each with
            // its own sequence numbering.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildPageContent);
            builder.CloseComponent();
        }

        private void BuildPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildHeader);
            builder.CloseComponent();

            builder.OpenComponent<RadzenTextBox>(3);
            builder.AddComponentParameter(4, "Placeholder", "Search ...");
            builder.AddComponentParameter(5, "Style", "display: block; width: 100%; border-radius: 25px");
            // Wired to `oninput`, so Search runs, and refetches, on every keystroke rather than on
            // commit.
            builder.AddComponentParameter(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            builder.AddComponentParameter(7, "aria-label", "Search by all string columns");
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(10);
                row.AddComponentParameter(11, "SizeMD", 12);
                row.AddAttribute(12, "ChildContent", (RenderFragment)BuildGrid);
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", 12);
            builder.AddComponentParameter(2, "SizeMD", 6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddComponentParameter(5, "Text", "Tickets");
                column.AddComponentParameter(6, "TextStyle", TextStyle.H5);
                column.AddComponentParameter(7, "TagName", TagName.H1);
                column.AddComponentParameter(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(9);
            builder.AddComponentParameter(10, "Size", 12);
            builder.AddComponentParameter(11, "SizeMD", 6);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddComponentParameter(14, "Orientation", Orientation.Horizontal);
                column.AddComponentParameter(15, "AlignItems", AlignItems.Center);
                column.AddComponentParameter(16, "JustifyContent", JustifyContent.End);
                column.AddComponentParameter(17, "Gap", "0.5rem");
                // Export and Add controls are built in BuildToolbar and placed at the right end of
                // the header row.
                column.AddAttribute(18, "ChildContent", (RenderFragment)BuildToolbar);
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenSplitButton>(0);
            builder.AddComponentParameter(1, "Icon", "get_app");
            builder.AddComponentParameter(2, "Text", "Export");
            // The split button's Click covers both the main button and its single Excel item.
            builder.AddComponentParameter(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
            builder.AddComponentParameter(4, "Variant", Variant.Flat);
            builder.AddComponentParameter(5, "Shade", Shade.Default);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<RadzenSplitButtonItem>(7);
                items.AddComponentParameter(8, "Text", "Excel");
                items.AddComponentParameter(9, "Value", "xlsx");
                items.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(10);
            builder.AddComponentParameter(11, "Icon", "add_circle_outline");
            builder.AddComponentParameter(12, "Text", "Add");
            builder.AddComponentParameter(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
            builder.AddComponentParameter(14, "Variant", Variant.Flat);
            builder.AddComponentParameter(15, "Visible", false);
            builder.CloseComponent();
        }

        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<Ticket>>(0);
            builder.AddComponentParameter(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddComponentParameter(2, "ColumnWidth", "200px");
            builder.AddComponentParameter(3, "AllowFiltering", true);
            builder.AddComponentParameter(4, "FilterMode", FilterMode.SimpleWithMenu);
            builder.AddComponentParameter(5, "AllowPaging", true);
            builder.AddComponentParameter(6, "AllowSorting", true);
            builder.AddComponentParameter(7, "ShowPagingSummary", true);
            builder.AddComponentParameter(8, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Hands the grid whatever `tickets` holds at render time; code that replaces the list
            // relies on a re-render or Reload to show it.
            builder.AddComponentParameter(9, "Data", tickets);
            builder.AddComponentParameter(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<Ticket>>(this, EditRow));
            // Starts at 5 rows per page, which matches the first entry of PageSizeOptions.
            builder.AddComponentParameter(11, "PageSize", 5);
            builder.AddAttribute(12, "Columns", (RenderFragment)BuildColumns);
            // Stores the grid instance in `grid0` on each render so event handlers can call
            // GoToPage and Reload.
            builder.AddComponentReferenceCapture(13, value => grid0 = (RadzenDataGrid<Ticket>)value);
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<Ticket>>(0);
            builder.AddComponentParameter(1, "Title", "View/Print");
            builder.AddComponentParameter(2, "Filterable", false);
            builder.AddComponentParameter(3, "Sortable", false);
            builder.AddComponentParameter(4, "Width", "100px");
            builder.AddComponentParameter(5, "TextAlign", TextAlign.Center);
            // A button per row, captured per ticket. Stopping click propagation keeps the click
            // from also reaching the row's own handlers.
            builder.AddAttribute(6, "Template", (RenderFragment<Ticket>)(ticket => cell =>
            {
                cell.OpenComponent<RadzenButton>(7);
                cell.AddComponentParameter(8, "ButtonStyle", ButtonStyle.Primary);
                cell.AddComponentParameter(9, "Icon", "print");
                cell.AddComponentParameter(10, "Size", ButtonSize.Medium);
                cell.AddComponentParameter(11, "Shade", Shade.Default);
                cell.AddComponentParameter(12, "Variant", Variant.Flat);
                cell.AddComponentParameter(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(args, ticket)));
                cell.AddEventStopPropagationAttribute(14, "onclick", true);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            // Columns start at sequence 20, above the 0–14 used by the print column. Each
            // AddColumn wraps its frames in a region, so they don't clash.
            AddColumn(builder, 20, "Id", "Id", false);
            AddColumn(builder, 21, "TicketNumber", "Ticket Number");
            AddColumn(builder, 22, "LoggedBy", "Logged By", false);
            AddColumn(builder, 23, "CreatedAt", "Created At");
            AddColumn(builder, 24, "UpdatedAt", "Updated At", false);
            AddColumn(builder, 25, "ContactPerson", "Contact Person", false);
            AddColumn(builder, 26, "ContactNumber", "Contact Number", false);
            AddColumn(builder, 27, "SiteName", "Site Name", false);
            AddColumn(builder, 28, "WorkType", "Work Type");
            AddColumn(builder, 29, "WorkLocation", "Work Location");
            AddColumn(builder, 30, "EquipmentId", "Equipment Id");
            AddColumn(builder, 31, "EquipmentMake", "Equipment Make", false);
            AddColumn(builder, 32, "EquipmentModel", "Equipment Model", false);
            AddColumn(builder, 33, "WorkPermitRequired", "Work Permit Required", false);
            AddColumn(builder, 34, "WorkPermitReferenceNumber", "Work Permit Reference Number", false);
            AddColumn(builder, 35, "WorkPermitAttachmentFileName", "Work Permit Attachment File Name", false);
            AddColumn(builder, 36, "Ccfrequired", "Ccfrequired", false);
            AddColumn(builder, 37, "CcfreferenceNumber", "Ccfreference Number", false);
            AddColumn(builder, 38, "CcfattachmentFileName", "Ccfattachment File Name", false);
            AddColumn(builder, 39, "Priority", "Priority");
            AddColumn(builder, 40, "DepartmentName", "Department Name", false);
            AddColumn(builder, 41, "TicketTitle", "Ticket Title", false);
            AddColumn(builder, 42, "WorkDescription", "Work Description");
            AddColumn(builder, 43, "TargetCompletionDate", "Target Completion Date", false);
            AddColumn(builder, 44, "ClearanceStatus", "Clearance Status", false);
            AddColumn(builder, 45, "ClearanceDateTime", "Clearance Date Time", false);
            AddColumn(builder, 46, "TicketStatus", "Ticket Status");
            AddColumn(builder, 47, "ReopenOption", "Reopen Option", false);
            AddColumn(builder, 48, "AssignedTo", "Assigned To", false);
            AddColumn(builder, 49, "WorkStartTime", "Work Start Time", false);
            AddColumn(builder, 50, "WorkCompletionRemarks", "Work Completion Remarks", false);
            AddColumn(builder, 51, "HoldRemarks", "Hold Remarks", false);
            AddColumn(builder, 52, "ResolutionSummary", "Resolution Summary", false);

            // Shows AdditionalRemarks, not WorkLocation. When it is present it becomes a link to a
            // map search with that text as the query. Rows with empty remarks leave the cell
            // blank.
            builder.OpenComponent<RadzenDataGridColumn<Ticket>>(60);
            builder.AddComponentParameter(61, "Title", "Location");
            builder.AddComponentParameter(62, "Width", "220px");
            builder.AddAttribute(63, "Template", (RenderFragment<Ticket>)(ticket => cell =>
            {
                if (!string.IsNullOrEmpty(ticket.AdditionalRemarks))
                {
                    cell.OpenElement(64, "a");
                    // EscapeDataString percent-encodes the remarks so spaces, '&' and '#' stay
                    // inside the query value.
                    cell.AddAttribute(65, "href", "https://www.google.com/maps/search/?api=1&query=" + Uri.EscapeDataString(ticket.AdditionalRemarks));
                    cell.AddAttribute(66, "target", "_blank");
                    cell.AddAttribute(67, "style", "color:#0d6efd;text-decoration:underline;");
                    cell.AddContent(68, ticket.AdditionalRemarks);
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            AddColumn(builder, 80, "WorkEndTime", "Work End Time", false);
            AddColumn(builder, 81, "CompletedDate", "Completed Date", false);
            AddColumn(builder, 82, "AttachmentFileName", "Attachment File Name", false);
            AddColumn(builder, 83, "Commands", "Commands", false);
            AddColumn(builder, 84, "SparesUsed", "Spares Used", false);
            AddColumn(builder, 85, "ItemCodeOrItemName", "Item Code Or Item Name", false);
            AddColumn(builder, 86, "SpareDescription", "Spare Description", false);
            AddColumn(builder, 87, "SpareQuantity", "Spare Quantity", false);
            AddColumn(builder, 88, "SpareCost", "Spare Cost", false);

            // The delete column has no title and no Property, and it is neither filterable nor
            // sortable.
            builder.OpenComponent<RadzenDataGridColumn<Ticket>>(90);
            builder.AddComponentParameter(91, "Filterable", false);
            builder.AddComponentParameter(92, "Sortable", false);
            builder.AddComponentParameter(93, "Width", "70px");
            builder.AddComponentParameter(94, "TextAlign", TextAlign.Center);
            builder.AddAttribute(95, "Template", (RenderFragment<Ticket>)(ticket => cell =>
            {
                // The delete button renders only for users in either listed role. Others get an
                // empty cell, since no NotAuthorized content is given.
                cell.OpenComponent<AuthorizeView>(96);
                cell.AddComponentParameter(97, "Roles", "TRAC_Admin,TRAC_Manager");
                cell.AddAttribute(98, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                {
                    authorized.OpenComponent<RadzenButton>(99);
                    authorized.AddComponentParameter(100, "ButtonStyle", ButtonStyle.Danger);
                    authorized.AddComponentParameter(101, "Icon", "delete");
                    authorized.AddComponentParameter(102, "Size", ButtonSize.Medium);
                    authorized.AddComponentParameter(103, "Shade", Shade.Default);
                    authorized.AddComponentParameter(104, "Variant", Variant.Flat);
                    authorized.AddComponentParameter(105, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, ticket)));
                    authorized.AddEventStopPropagationAttribute(106, "onclick", true);
                    authorized.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one bound column inside its own region, so each call can reuse sequence numbers 0–3
        /// under a distinct outer number.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string property, string title, bool visible = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<Ticket>>(0);
            builder.AddComponentParameter(1, "Property", property);
            builder.AddComponentParameter(2, "Title", title);
            // Visible is set only when hiding a column. Shown columns rely on the column's
            // default, and the parameter's sequence number stays unused for them.
            if (!visible)
            {
                builder.AddComponentParameter(3, "Visible", false);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
