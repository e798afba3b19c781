/*
 * Lists checklist execution records in a Radzen data grid and lets the signed-in user search them,
 * narrow them to their pending approvals, open, print, download a certificate for, delete or
 * export them. Every change to the list goes through the injected checklist service. The search
 * box and the All button reload with a text filter built from the search field, while Pending
 * swaps in a filter on approver and status. The grid instance exists only after the first render,
 * because BuildRenderTree captures it into grid0, so handlers that page or reload the grid depend
 * on that render. LoggedInUser is read once at initialization and gates both the Pending filter
 * and editing by double-click.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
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
    /// Requires an authorized user and serves the page at /checklist-executions. The markup is
    /// built in BuildRenderTree, where every handler below is wired through EventCallback.Factory.
    /// </summary>
    [Authorize]
    [Route("/checklist-executions")]
    public class ChecklistExecutions : ComponentBase
    {
        /// <summary>
        /// Rows currently handed to the grid as its Data. It is null until the first load finishes,
        /// and it is replaced wholesale by each load, by the Pending filter and by All.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution>? checklistExecutions;

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree, so it stays null until
        /// the grid has rendered once. Search, PendingClick, AllClick, AddButtonClick,
        /// GridDeleteButtonClick and ExportClick all dereference it.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution> grid0;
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
        /// Listing with a query, deleting, exporting and building the certificate PDF all go
        /// through this service.
        /// </summary>
        [Inject]
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }
        protected string search = "";

        /// <summary>
        /// Name of the signed-in user, set once in OnInitializedAsync. It is empty when Security
        /// has no user or no name, which makes PendingClick and EditRow stop with a warning. It is
        /// also passed on when generating a certificate.
        /// </summary>
        protected string LoggedInUser { get; set; } = string.Empty;

        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Runs on each keystroke in the search box: stores the text, resets paging, then queries
        /// the service again with the new text.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null value into an empty string, so search never becomes null.
            search = $"{args.Value}";

            await grid0.GoToPage(0); // Go to first page when search changes

            await LoadChecklistExecutions();
        }

        /// <summary>
        /// Captures the user name and then fills the grid with the text query while search is still
        /// empty.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            LoggedInUser = Security.User?.Name ?? string.Empty;

            // Issues the same filter, parameter and expansions as LoadChecklistExecutions. The
            // call at the end runs that query again, and its result replaces this one.
            checklistExecutions = await AOL_MASTER_CHECKLISTService.GetChecklistExecutions(
              new Query
              {
                  Filter = @"i => i.ExecutionNumber.Contains(@0) || i.PerformedBy.Contains(@0) || i.Remarks.Contains(@0) || i.ApprovedBy.Contains(@0) || i.ApprovalStatus.Contains(@0) || i.ExtraText1.Contains(@0) || i.ExtraText2.Contains(@0) || i.ExtraText3.Contains(@0) || i.ExtraText4.Contains(@0)",
                  FilterParameters = new object[] { search },
                  Expand = "ChecklistMaster,ChecklistMasterEquipment"
              });

            await LoadChecklistExecutions();
        }

        /// <summary>
        /// Loads rows matching search in any of nine text columns. The conditions are joined with
        /// OR, so a hit in one column is enough: a search for "AB" returns a row whose Remarks
        /// contains "AB" even if no other column does. Expand pulls in the related ChecklistMaster
        /// and ChecklistMasterEquipment, so the grid's dotted columns have data.
        /// </summary>
        private async Task LoadChecklistExecutions()
        {
            checklistExecutions = await AOL_MASTER_CHECKLISTService.GetChecklistExecutions(
                new Query
                {
                    Filter = @"i => 
                            i.ExecutionNumber.Contains(@0) ||
                            i.PerformedBy.Contains(@0) ||
                            i.Remarks.Contains(@0) ||
                            i.ApprovedBy.Contains(@0) ||
                            i.ApprovalStatus.Contains(@0) ||
                            i.ExtraText1.Contains(@0) ||
                            i.ExtraText2.Contains(@0) ||
                            i.ExtraText3.Contains(@0) ||
                            i.ExtraText4.Contains(@0)",
                    FilterParameters = new object[] { search },
                    Expand = "ChecklistMaster,ChecklistMasterEquipment"
                });
        }

        /// <summary>
        /// Shows only rows waiting for this user's approval, replacing whatever list the grid held.
        /// The search text is neither applied nor cleared.
        /// </summary>
        protected async Task PendingClick()
        {
            // Without a name the approver filter has nothing to match against, so the user is
            // warned and nothing is loaded.
            if (string.IsNullOrWhiteSpace(LoggedInUser))
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Warning,
                    Summary = "User",
                    Detail = "Unable to identify the logged-in user."
                });
                return;
            }

            // Resets to page one before swapping in the data, so the grid does not stay on a page
            // index beyond the end of the pending list.
            await grid0.GoToPage(0);

            // Uses exact equality on both fields: ApprovedBy must equal LoggedInUser as stored,
            // and ApprovalStatus must be the literal "Pending". A row with any other status value
            // is left out.
            checklistExecutions = await AOL_MASTER_CHECKLISTService.GetChecklistExecutions(
                new Query
                {
                    Filter = @"i => 
                            i.ApprovedBy == @0 &&
                            i.ApprovalStatus == @1",
                    FilterParameters = new object[] { LoggedInUser, "Pending" },
                    Expand = "ChecklistMaster,ChecklistMasterEquipment"
                });

            // Forces a rerender so the grid receives the new Data. InvokeAsync keeps the call on
            // the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Returns from the Pending view, or from a search, to the full text-filtered list by
        /// clearing search before reloading.
        /// </summary>
        protected async Task AllClick()
        {
            search = string.Empty;
            await grid0.GoToPage(0);
            await LoadChecklistExecutions();
            await InvokeAsync(StateHasChanged);
        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // Opens the add dialog with resizing and dragging turned off and waits until it
            // closes. The grid reload that follows runs whatever the dialog returned.
            await DialogService.OpenAsync<AddChecklistExecution>(
             "Add ChecklistExecution",
             null,
             new DialogOptions
             {
                 Resizable = false,// disable resize
                 Draggable = false // disable drag
             });
            // this is for refreshing after adding a record
            await grid0.Reload();
        }

        /// <summary>
        /// Opens an execution for editing on row double-click, but only when the logged-in user is
        /// that row's approver.
        /// </summary>
        protected void EditRow(DataGridRowMouseEventArgs<ChecklistExecution> args)
        {
            var row = args.Data;
            // Skips an event that carries no row data.
            if (row == null) return;

            // Check if logged-in user is the approver
            if (string.IsNullOrWhiteSpace(LoggedInUser))
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Warning,
                    Summary = "Access Denied",
                    Detail = "Unable to identify the logged-in user."
                });
                return;
            }

            // Both names are trimmed and compared case-insensitively, so an ApprovedBy of " USER1
            // " matches a LoggedInUser of "user1". A null ApprovedBy never matches, because
            // LoggedInUser is non-empty at this point.
            if (!string.Equals(row.ApprovedBy?.Trim(), LoggedInUser.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Warning,
                    Summary = "Access Denied",
                    Detail = "This checklist is not assigned to you."
                });
                return;
            }

            // User is authorized → navigate
            NavigationManager.NavigateTo($"/edit-checklist-execution/{row.ExecutionId}");
        }
        /// <summary>
        /// Navigates to the separate entry page. The visible "new" button calls this, unlike the
        /// hidden Add button, which opens a dialog.
        /// </summary>
        protected void newadd()
        {
            NavigationManager.NavigateTo("/checklist-execution-entry");
        }


        /// <summary>
        /// Opens the view page for the clicked execution by its ExecutionId; args is not used.
        /// </summary>
        protected void ReportButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution checklistExecution)
        {
            NavigationManager.NavigateTo($"/checklistmaster-view/{checklistExecution.ExecutionId}");
        }


        /// <summary>
        /// Asks the service for a certificate PDF for one execution, passing the logged-in user,
        /// and hands the bytes to the browser as a download.
        /// </summary>
        private async Task DownloadPMCertificate(int executionId)
        {
            try
            {

                var pdfBytes = await AOL_MASTER_CHECKLISTService.GeneratePMChecklistCertificatePdf(executionId, LoggedInUser);
                // A null or zero-length result is reported as a warning instead of starting an
                // empty download.
                if (pdfBytes is null || pdfBytes.Length == 0)
                {
                    NotificationService.Notify(NotificationSeverity.Warning, "PDF", "PDF generation returned empty data.");
                    return;
                }

                // The bytes go to JavaScript as Base64 text. For execution 42 the file is saved as
                // PM_Certificate_42.pdf.
                var base64 = Convert.ToBase64String(pdfBytes);
                var fileName = $"PM_Certificate_{executionId}.pdf";

                // Calls a browser-side function named downloadFileFromBytes with the file name,
                // the Base64 content and the MIME type, in that order.
                await JSRuntime.InvokeVoidAsync("downloadFileFromBytes", fileName, base64, "application/pdf");
            }
            catch (Exception ex)
            {
                // Any failure, from the service or from the JavaScript call, is shown with its
                // exception message instead of escaping the click handler.
                NotificationService.Notify(NotificationSeverity.Error, "PDF Error", ex.Message);
            }
        }


        /// <summary>
        /// Deletes one execution after a confirmation dialog, and reloads the grid when the service
        /// returns a result.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution checklistExecution)
        {
            try
            {
                var confirmResult = await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm");
                // Confirm yields a nullable bool, so comparing with true treats a dismissed dialog
                // (null) the same as No.
                if (confirmResult == true)
                {
                    var deleteResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistExecution(checklistExecution.ExecutionId);
                    // A null result leaves the grid as it is, with no message.
                    if (deleteResult != null)
                        await grid0.Reload();
                }
            }
            catch (Exception)
            {
                // The exception detail is dropped; the user sees a generic message.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = $"Unable to delete ChecklistExecution"
                });
            }
        }

        /// <summary>
        /// Exports rows with the grid's own current filter and sort rather than the search text.
        /// The Export split button is built with Visible set to false, so it is not shown on the
        /// page as built.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // The "csv" item takes this branch. The Excel check below is separate and does not
            // match "csv", so at most one export runs per click, and any other value exports
            // nothing.
            if (args?.Value == "csv")
            {
                // An empty grid filter becomes the literal "true", so the query keeps a predicate
                // that passes every row. Select lists only visible columns that have a Property. A
                // dotted path gets an alias without dots, for example
                // ChecklistMasterEquipment.EquipmentCode as ChecklistMasterEquipmentEquipmentCode.
                await AOL_MASTER_CHECKLISTService.ExportChecklistExecutionsToCSV(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster,ChecklistMasterEquipment",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistExecutions");
            }

            // Excel is the default: a null item lands here as well as the "xlsx" item. The query
            // is built the same way as for CSV.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistExecutionsToExcel(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster,ChecklistMasterEquipment",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistExecutions");
            }
        }

        /// <summary>
        /// Builds the page by hand: the title, a header row with the toolbar, the search box, then
        /// the grid. Sequence numbers are fixed literals that increase through the method, so
        /// Blazor's diff can match elements between renders; they must stay unique and in order
        /// when elements are added or moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The title fragment runs on its own builder, so its sequence 2 belongs to a separate
            // frame list from the outer numbers.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ChecklistExecutions")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
            {
                // Header: title and toolbar
                page.OpenComponent<RadzenRow>(5);
                page.AddAttribute(6, "AlignItems", AlignItems.Center);
                page.AddAttribute(7, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(8);
                    header.AddAttribute(9, "Size", 12);
                    header.AddAttribute(10, "SizeMD", 6);
                    header.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "Checklist Executions");
                        titleColumn.AddAttribute(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(15, "TagName", TagName.H1);
                        titleColumn.AddAttribute(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(17);
                    header.AddAttribute(18, "Size", 12);
                    header.AddAttribute(19, "SizeMD", 6);
                    header.AddAttribute(20, "ChildContent", (RenderFragment)(toolbarColumn =>
                    {
                        toolbarColumn.OpenComponent<RadzenStack>(21);
                        toolbarColumn.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        toolbarColumn.AddAttribute(23, "AlignItems", AlignItems.Center);
                        toolbarColumn.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        toolbarColumn.AddAttribute(25, "Gap", "0.5rem");
                        toolbarColumn.AddAttribute(26, "ChildContent", (RenderFragment)(toolbar =>
                        {
                            // Its Visible attribute is false, so this button and its Excel and CSV
                            // items are not displayed, and ExportClick is not reachable from the
                            // page as built.
                            toolbar.OpenComponent<RadzenSplitButton>(27);
                            toolbar.AddAttribute(28, "Icon", "get_app");
                            toolbar.AddAttribute(29, "Text", "Export");
                            toolbar.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            toolbar.AddAttribute(31, "Variant", Variant.Flat);
                            toolbar.AddAttribute(32, "Shade", Shade.Lighter);
                            toolbar.AddAttribute(33, "Visible", false);
                            toolbar.AddAttribute(34, "ChildContent", (RenderFragment)(items =>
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
                            toolbar.CloseComponent();

                            // Also rendered hidden; if it were shown, AddButtonClick would open
                            // the dialog.
                            toolbar.OpenComponent<RadzenButton>(41);
                            toolbar.AddAttribute(42, "Icon", "add_circle_outline");
                            toolbar.AddAttribute(43, "Text", "Add");
                            toolbar.AddAttribute(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            toolbar.AddAttribute(45, "Variant", Variant.Flat);
                            toolbar.AddAttribute(46, "Visible", false);
                            toolbar.CloseComponent();

                            // Pending and All switch the grid between the current user's pending
                            // approvals and the text-searched list.
                            toolbar.OpenComponent<RadzenButton>(47);
                            toolbar.AddAttribute(48, "Icon", "pending_actions");
                            toolbar.AddAttribute(49, "Text", "Pending");
                            toolbar.AddAttribute(50, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, PendingClick));
                            toolbar.AddAttribute(51, "Variant", Variant.Flat);
                            toolbar.AddAttribute(52, "ButtonStyle", ButtonStyle.Warning);
                            toolbar.CloseComponent();

                            toolbar.OpenComponent<RadzenButton>(53);
                            toolbar.AddAttribute(54, "Icon", "refresh");
                            toolbar.AddAttribute(55, "Text", "All");
                            toolbar.AddAttribute(56, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AllClick));
                            toolbar.AddAttribute(57, "Variant", Variant.Flat);
                            toolbar.CloseComponent();

                            // The visible way to add a record: it navigates through newadd instead
                            // of opening the dialog.
                            toolbar.OpenComponent<RadzenButton>(58);
                            toolbar.AddAttribute(59, "Icon", "add_circle_outline");
                            toolbar.AddAttribute(60, "Text", "new");
                            toolbar.AddAttribute(61, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, newadd));
                            toolbar.AddAttribute(62, "Variant", Variant.Flat);
                            toolbar.CloseComponent();
                        }));
                        toolbarColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                page.CloseComponent();

                // Search box
                page.OpenComponent<RadzenTextBox>(63);
                page.AddAttribute(64, "Placeholder", "Search ...");
                page.AddAttribute(65, "Style", "display: block; width: 100%; border-radius: 20px");
                // Bound to oninput, so Search and a service query run on every keystroke rather
                // than when the box loses focus.
                page.AddAttribute(66, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddAttribute(67, "aria-label", "Search by all string columns");
                page.CloseComponent();

                // Grid
                page.OpenComponent<RadzenRow>(68);
                page.AddAttribute(69, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(70);
                    gridRow.AddAttribute(71, "SizeMD", 12);
                    gridRow.AddAttribute(72, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<ChecklistExecution>>(73);
                        gridColumn.AddAttribute(74, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(75, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(76, "AllowFiltering", true);
                        gridColumn.AddAttribute(77, "AllowPaging", true);
                        gridColumn.AddAttribute(78, "AllowSorting", true);
                        gridColumn.AddAttribute(79, "ShowPagingSummary", true);
                        // The grid pages and sorts in memory over checklistExecutions, which holds
                        // the whole result of the last service query.
                        gridColumn.AddAttribute(80, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Reads the field at render time, so a rerender after a load is what
                        // pushes new rows into the grid.
                        gridColumn.AddAttribute(81, "Data", checklistExecutions);
                        // A double-click on a row goes to EditRow, which enforces the approver
                        // check before navigating.
                        gridColumn.AddAttribute(82, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ChecklistExecution>>(this, EditRow));
                        gridColumn.AddAttribute(83, "Columns", (RenderFragment)(columns =>
                        {
                            // Report button
                            columns.OpenComponent<RadzenDataGridColumn<ChecklistExecution>>(84);
                            columns.AddAttribute(85, "Title", "View");
                            columns.AddAttribute(86, "Filterable", false);
                            columns.AddAttribute(87, "Sortable", false);
                            columns.AddAttribute(88, "Width", "100px");
                            columns.AddAttribute(89, "TextAlign", TextAlign.Center);
                            // The template closes over each row's execution, so the button acts on
                            // that row only.
                            columns.AddAttribute(90, "Template", (RenderFragment<ChecklistExecution>)(execution => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(91);
                                cell.AddAttribute(92, "ButtonStyle", ButtonStyle.Primary);
                                cell.AddAttribute(93, "Icon", "print");
                                cell.AddAttribute(94, "Size", ButtonSize.Medium);
                                cell.AddAttribute(95, "Shade", Shade.Lighter);
                                cell.AddAttribute(96, "Variant", Variant.Flat);
                                cell.AddAttribute(97, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => ReportButtonClick(args, execution)));
                                // Stops the click from bubbling to the grid row, so pressing the
                                // button is not also handled as a click on the row.
                                cell.AddEventStopPropagationAttribute(98, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            // Certificate download button
                            columns.OpenComponent<RadzenDataGridColumn<ChecklistExecution>>(99);
                            columns.AddAttribute(100, "Title", "Download");
                            columns.AddAttribute(101, "Filterable", false);
                            columns.AddAttribute(102, "Sortable", false);
                            columns.AddAttribute(103, "Width", "80px");
                            columns.AddAttribute(104, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(105, "Template", (RenderFragment<ChecklistExecution>)(execution => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(106);
                                cell.AddAttribute(107, "Icon", "download");
                                cell.AddAttribute(108, "ButtonStyle", ButtonStyle.Primary);
                                cell.AddAttribute(109, "Size", ButtonSize.Medium);
                                cell.AddAttribute(110, "Shade", Shade.Lighter);
                                cell.AddAttribute(111, "Variant", Variant.Flat);
                                // The callback returns DownloadPMCertificate's task, so its errors
                                // are handled by that method's own catch.
                                cell.AddAttribute(112, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadPMCertificate(execution.ExecutionId)));
                                cell.AddEventStopPropagationAttribute(113, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            // Each data column comes from AddDataColumn with its own outer
                            // sequence number. The false flag hides a column, so ExecutionId,
                            // ChecklistMaster, Remarks, CreatedDate and the Extra fields exist but
                            // are not shown, and ExportClick leaves them out of Select.
                            AddDataColumn(columns, 114, "ExecutionId", "Execution Id", false);
                            // Dotted property paths read through the navigation properties that
                            // the load query expands.
                            AddDataColumn(columns, 115, "ChecklistMaster.ChecklistNumber", "Checklist Master", false);
                            AddDataColumn(columns, 116, "ChecklistMasterEquipment.EquipmentCode", "Equipment", true);
                            AddDataColumn(columns, 117, "ExecutionNumber", "Execution Number", true);
                            AddDataColumn(columns, 118, "PerformedBy", "Performed By", true);
                            AddDataColumn(columns, 119, "PerformedDate", "Performed Date", true);
                            AddDataColumn(columns, 120, "Remarks", "Remarks", false);
                            AddDataColumn(columns, 121, "ApprovedBy", "Approved By", true);
                            AddDataColumn(columns, 122, "ApprovedDate", "Approved Date", true);
                            AddDataColumn(columns, 123, "ApprovalStatus", "Approval Status", true);
                            AddDataColumn(columns, 124, "CreatedDate", "Created Date", false);
                            AddDataColumn(columns, 125, "ExtraText1", "Extra Text1", false);
                            AddDataColumn(columns, 126, "ExtraText2", "Extra Text2", false);
                            AddDataColumn(columns, 127, "ExtraText3", "Extra Text3", false);
                            AddDataColumn(columns, 128, "ExtraText4", "Extra Text4", false);
                            AddDataColumn(columns, 129, "ExtraDate1", "Extra Date1", false);
                            AddDataColumn(columns, 130, "ExtraDate2", "Extra Date2", false);
                            AddDataColumn(columns, 131, "ExtraDate3", "Extra Date3", false);
                            AddDataColumn(columns, 132, "ExtraDate4", "Extra Date4", false);

                            // Delete button
                            columns.OpenComponent<RadzenDataGridColumn<ChecklistExecution>>(133);
                            columns.AddAttribute(134, "Filterable", false);
                            columns.AddAttribute(135, "Sortable", false);
                            columns.AddAttribute(136, "Width", "70px");
                            columns.AddAttribute(137, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(138, "Template", (RenderFragment<ChecklistExecution>)(execution => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(139);
                                cell.AddAttribute(140, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(141, "Icon", "delete");
                                cell.AddAttribute(142, "Size", ButtonSize.Medium);
                                cell.AddAttribute(143, "Shade", Shade.Lighter);
                                cell.AddAttribute(144, "Variant", Variant.Flat);
                                cell.AddAttribute(145, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => GridDeleteButtonClick(args, execution)));
                                cell.AddEventStopPropagationAttribute(146, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the grid instance after it renders; this is the only place grid0
                        // is assigned.
                        gridColumn.AddComponentReferenceCapture(147, value => grid0 = (RadzenDataGrid<ChecklistExecution>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one bound grid column wrapped in its own region. The region scopes the inner
        /// sequence numbers 0 to 3, so every call can reuse them without clashing with the caller's
        /// numbers.
        /// </summary>
        private static void AddDataColumn(RenderTreeBuilder builder, int sequence, string property, string title, bool visible)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<ChecklistExecution>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            // Visible is set only when hiding a column. Leaving the attribute out keeps the grid's
            // default, which shows the column.
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
