/*
 * Shows audit action records in a Radzen data grid with free-text search, an optional status
 * filter from the query string, Excel export, and per-row print navigation and delete.
 * OnInitializedAsync loads the records through the audit actions service, narrowed by the
 * StatusFilter expression. Search queries the service again with a dynamic LINQ text match and
 * then applies the same status expression. The markup is built by hand with RenderTreeBuilder,
 * split into header, search box and grid helpers. The grid reference captured during rendering is
 * what the search, add and delete handlers later use to change page and reload.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using System.Linq.Dynamic.Core;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/audit-actions")]
    public class AuditActions : ComponentBase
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
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }

        /// <summary>
        /// Bound from the query string (for example ?filter=Overdue) and read only by StatusFilter;
        /// values other than the three it checks leave the list unfiltered.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Each pair becomes one data-bound grid column between the print and delete columns, in
        /// this order; Property must name a property of AuditAction because the grid binds the
        /// column by that name, and Title is the header text.
        /// </summary>
        private static readonly (string Property, string Title)[] gridColumns = new[]
        {
            ("Id", "Id"),
            ("Organization", "Organization"),
            ("Site", "Site"),
            ("ActionDate", "Action Date"),
            ("ResponsiblePerson", "Responsible Person"),
            ("ResponsibleSso", "Responsible Sso"),
            ("ActionTitle", "Action Title"),
            ("AuditType", "Audit Type"),
            ("AuditTypeGroup", "Audit Type Group"),
            ("ActionType", "Action Type"),
            ("ActionCategory", "Action Category"),
            ("ActionCategoryGroup", "Action Category Group"),
            ("ContractorName", "Contractor Name"),
            ("ObservationType", "Observation Type"),
            ("PotentialIncidentModality", "Potential Incident Modality"),
            ("ImmediateCause", "Immediate Cause"),
            ("NatureOfRisk", "Nature Of Risk"),
            ("Specifics", "Specifics"),
            ("WorldRegion", "World Region"),
            ("Country", "Country"),
            ("SubSite", "Sub Site"),
            ("Zone", "Zone"),
            ("Area", "Area"),
            ("RiskCategory", "Risk Category"),
            ("ClosureCategory", "Closure Category"),
            ("Observation", "Observation"),
            ("Action", "Action"),
            ("MultipleEmailCc", "Multiple Email Cc"),
            ("Auditor", "Auditor"),
            ("ContactPhone", "Contact Phone"),
            ("DateClosed", "Date Closed"),
            ("WorkInProgressNotes", "Work In Progress Notes"),
            ("ClosureComment", "Closure Comment"),
            ("ClosedBy", "Closed By"),
            ("ActionStatus", "Action Status"),
            ("ClosureDueDate", "Closure Due Date"),
            ("OriginalClosureDueDate", "Original Closure Due Date"),
            ("DueDateRequestApprover", "Due Date Request Approver"),
            ("ClosureVerificationStatus", "Closure Verification Status"),
            ("ClosureVerificationBy", "Closure Verification By"),
            ("ClosureVerifiedDate", "Closure Verified Date"),
            ("ClosureVerificationComment", "Closure Verification Comment"),
            ("Caparequired", "Caparequired"),
            ("InvestigationDetails", "Investigation Details"),
            ("RootCause", "Root Cause"),
            ("EffectivityDate", "Effectivity Date"),
            ("EffectivityInformation", "Effectivity Information"),
            ("Reference", "Reference"),
            ("ReferenceId", "Reference Id"),
            ("UpdateHistory", "Update History"),
            ("DaysOpen", "Days Open"),
            ("DaysPastClosureDue", "Days Past Closure Due"),
            ("CreatedOn", "Created On"),
        };

        /// <summary>
        /// Last text typed in the search box, passed as the only dynamic LINQ parameter of the
        /// search query.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Runs on every input event, so each keystroke causes a new query to the service.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Returning to the first page before the data is replaced keeps the grid from showing
            // a page index past the end of a shorter result.
            await grid0.GoToPage(0);

            // The expression joins string columns with ||, and @0 is bound to FilterParameters[0],
            // so the text is passed as a parameter rather than spliced into the expression;
            // gridColumns entries not listed here, such as Id, ActionDate, ClosureDueDate and
            // CreatedOn, can't be matched by search text. The status expression is applied after
            // the search expression, so the query-string filter still holds while searching.
            auditActions = (await AOL_AuditActionsService.GetAuditActions(new Query
            {
                Filter = $@"i => i.Organization.Contains(@0) || i.Site.Contains(@0) || i.ResponsiblePerson.Contains(@0) || i.ResponsibleSso.Contains(@0) || i.ActionTitle.Contains(@0) || i.AuditType.Contains(@0) || i.AuditTypeGroup.Contains(@0) || i.ActionType.Contains(@0) || i.ActionCategory.Contains(@0) || i.ActionCategoryGroup.Contains(@0) || i.ContractorName.Contains(@0) || i.ObservationType.Contains(@0) || i.PotentialIncidentModality.Contains(@0) || i.ImmediateCause.Contains(@0) || i.NatureOfRisk.Contains(@0) || i.Specifics.Contains(@0) || i.WorldRegion.Contains(@0) || i.Country.Contains(@0) || i.SubSite.Contains(@0) || i.Zone.Contains(@0) || i.Area.Contains(@0) || i.RiskCategory.Contains(@0) || i.ClosureCategory.Contains(@0) || i.Observation.Contains(@0) || i.Action.Contains(@0) || i.MultipleEmailCc.Contains(@0) || i.Auditor.Contains(@0) || i.ContactPhone.Contains(@0) || i.WorkInProgressNotes.Contains(@0) || i.ClosureComment.Contains(@0) || i.ClosedBy.Contains(@0) || i.ActionStatus.Contains(@0) || i.DueDateRequestApprover.Contains(@0) || i.ClosureVerificationStatus.Contains(@0) || i.ClosureVerificationBy.Contains(@0) || i.ClosureVerificationComment.Contains(@0) || i.Caparequired.Contains(@0) || i.InvestigationDetails.Contains(@0) || i.RootCause.Contains(@0) || i.EffectivityInformation.Contains(@0) || i.Reference.Contains(@0) || i.ReferenceId.Contains(@0) || i.UpdateHistory.Contains(@0)",
                FilterParameters = new object[] { search },
            })).Where(StatusFilter());
        }
        /// <summary>
        /// Current result set: the grid's Data and the source for export, replaced on
        /// initialization and on each search.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_AuditActions.AuditAction> auditActions;

        /// <summary>
        /// Set by the component reference capture in BuildGrid, so it stays null until the grid has
        /// rendered once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_AuditActions.AuditAction> grid0;
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // The first load applies only the status expression; search text is added later by
            // Search.
            auditActions = await AOL_AuditActionsService.GetAuditActions(new Query { Filter = StatusFilter() });
        }

        /// <summary>
        /// Builds a dynamic LINQ predicate string from the filter query parameter. Matching is
        /// exact and case-sensitive, so "open" matches no branch and keeps the default.
        /// </summary>
        private string StatusFilter()
        {
            // The predicate "true" matches every row, so a missing, empty or unknown filter value
            // returns all records.
            var auditActionsReadFilter = "true";
            if (!string.IsNullOrEmpty(filter))
            {
                if (filter == "Open")
                {
                    auditActionsReadFilter = "i => i.ActionStatus == \"Open\"";
                }
                else if (filter == "Closed")
                {
                    auditActionsReadFilter = "i => i.ActionStatus == \"Closed\"";
                }
                else if (filter == "Overdue")
                {
                    // Overdue means due before today and not closed: a record due yesterday with
                    // status "Open" matches, while one due today, or one already "Closed", does
                    // not.
                    auditActionsReadFilter = "i => i.ClosureDueDate < DateTime.Today && i.ActionStatus != \"Closed\"";
                }
            }

            return auditActionsReadFilter;
        }
        /// <summary>
        /// OpenAsync completes when the dialog closes, so the grid reloads only after the add
        /// dialog is finished.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddAuditAction>("Add AuditAction", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Passes the record Id under the parameter name "Id", which EditAuditAction must declare
        /// for the value to bind; the grid is not reloaded afterwards.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_AuditActions.AuditAction> args)
        {
            await DialogService.OpenAsync<EditAuditAction>("Edit AuditAction", new Dictionary<string, object>() { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// Navigates to the per-record view page built from the Id; no data is loaded here.
        /// </summary>
        protected void ReportButtonClick(BriviTro.Models.AOL_AuditActions.AuditAction auditAction)
        {
            NavigationManager.NavigateTo($"/audit-view/{auditAction.Id}");
        }

        /// <summary>
        /// Deletes one record after the user confirms.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_AuditActions.AuditAction auditAction)
        {
            try
            {
                // Confirm yields a nullable bool, so comparing with true treats a dismissed dialog
                // (null) the same as "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_AuditActionsService.DeleteAuditAction(auditAction.Id);
                    // The grid reloads only when the service returns a result; a null result
                    // leaves the grid as it was, with no message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception, from the confirm dialog or from the delete call, ends up here and
                // is shown as a notification; it is not rethrown.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete AuditAction"
                });
            }
        }

        /// <summary>
        /// Exports exactly what auditActions holds, meaning the current search and status result,
        /// not the grid's own column filters or page. The chosen split-button item in args is not
        /// read.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            // ToList materializes the sequence once, so the emptiness check and the export use the
            // same rows.
            var auditActionsList = auditActions?.ToList();
            // With nothing loaded or no matching rows, the method returns without calling the
            // service or JavaScript.
            if (auditActionsList == null || !auditActionsList.Any())
            {
                return;
            }

            var bytes = await AOL_AuditActionsService.ExportAuditActionsToExcel(auditActionsList);
            // Calls the JavaScript function downloadFile with the file name, the Excel MIME type
            // and the bytes from the service.
            await JSRuntime.InvokeVoidAsync("downloadFile", "AuditActions.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", bytes);
        }

        /// <summary>
        /// Builds the whole page in code instead of Razor markup. Each helper uses its own range of
        /// sequence numbers (0–4, 10–48, 50–54, 60–108), so the numbers stay unique and constant
        /// between renders, which Blazor's diffing relies on.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "AuditActions")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                BuildHeader(stack);
                BuildSearchBox(stack);
                BuildGrid(stack);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the title on the left and the Export and Add buttons on the right.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(10);
            builder.AddAttribute(11, "AlignItems", AlignItems.Center);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(13);
                // Size 12 with SizeMD 6 makes each half full width on small screens and half width
                // from the medium breakpoint up.
                row.AddAttribute(14, "Size", (int?)12);
                row.AddAttribute(15, "SizeMD", (int?)6);
                row.AddAttribute(16, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(17);
                    column.AddAttribute(18, "Text", "Safety Compliance");
                    column.AddAttribute(19, "TextStyle", TextStyle.H5);
                    column.AddAttribute(20, "TagName", TagName.H1);
                    column.AddAttribute(21, "Style", "margin: 0");
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(22);
                row.AddAttribute(23, "Size", (int?)12);
                row.AddAttribute(24, "SizeMD", (int?)6);
                row.AddAttribute(25, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenStack>(26);
                    column.AddAttribute(27, "Orientation", Orientation.Horizontal);
                    column.AddAttribute(28, "AlignItems", AlignItems.Center);
                    column.AddAttribute(29, "JustifyContent", JustifyContent.End);
                    column.AddAttribute(30, "Gap", "0.5rem");
                    column.AddAttribute(31, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenSplitButton>(32);
                        buttons.AddAttribute(33, "Icon", "get_app");
                        buttons.AddAttribute(34, "Text", "Export");
                        // Clicking the button or its single Excel item invokes ExportClick.
                        buttons.AddAttribute(35, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                        buttons.AddAttribute(36, "Variant", Variant.Flat);
                        buttons.AddAttribute(37, "Shade", Shade.Lighter);
                        buttons.AddAttribute(38, "Visible", true);
                        buttons.AddAttribute(39, "ChildContent", (RenderFragment)(items =>
                        {
                            items.OpenComponent<RadzenSplitButtonItem>(40);
                            items.AddAttribute(41, "Text", "Excel");
                            items.AddAttribute(42, "Value", "xlsx");
                            items.CloseComponent();
                        }));
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(43);
                        buttons.AddAttribute(44, "Icon", "add_circle_outline");
                        buttons.AddAttribute(45, "Text", "Add");
                        buttons.AddAttribute(46, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                        buttons.AddAttribute(47, "Variant", Variant.Flat);
                        // The Add button is rendered hidden, so AddButtonClick can't be reached
                        // from this page as built.
                        buttons.AddAttribute(48, "Visible", false);
                        buttons.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildSearchBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenTextBox>(50);
            builder.AddAttribute(51, "Placeholder", "Search ...");
            builder.AddAttribute(52, "Style", "display: block; width: 100%; border-radius: 20px");
            // Bound to oninput rather than onchange, so Search runs on each keystroke instead of
            // when focus leaves the box.
            builder.AddAttribute(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
            builder.AddAttribute(54, "aria-label", "Search by all string columns");
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the data grid: a print column, one bound column per gridColumns entry, and a
        /// delete column.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(60);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(62);
                row.AddAttribute(63, "SizeMD", (int?)12);
                row.AddAttribute(64, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenDataGrid<BriviTro.Models.AOL_AuditActions.AuditAction>>(65);
                    column.AddAttribute(66, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                    column.AddAttribute(67, "ColumnWidth", "200px");
                    column.AddAttribute(68, "AllowFiltering", true);
                    column.AddAttribute(69, "AllowPaging", true);
                    column.AddAttribute(70, "AllowSorting", true);
                    column.AddAttribute(71, "ShowPagingSummary", true);
                    column.AddAttribute(72, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                    // Reads auditActions at render time; after Search or initialization replaces
                    // the field, the re-render that follows passes the new sequence to the grid.
                    column.AddAttribute(73, "Data", auditActions);
                    column.AddAttribute(74, "PageSize", 5);
                    column.AddAttribute(75, "Columns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_AuditActions.AuditAction>>(76);
                        columns.AddAttribute(77, "Title", "View/Print");
                        columns.AddAttribute(78, "Filterable", false);
                        columns.AddAttribute(79, "Sortable", false);
                        columns.AddAttribute(80, "Width", "100px");
                        columns.AddAttribute(81, "TextAlign", TextAlign.Center);
                        // The template closes over the row's record, so each print button
                        // navigates to its own record's page.
                        columns.AddAttribute(82, "Template", (RenderFragment<BriviTro.Models.AOL_AuditActions.AuditAction>)(auditAction => button =>
                        {
                            button.OpenComponent<RadzenButton>(83);
                            button.AddAttribute(84, "ButtonStyle", ButtonStyle.Primary);
                            button.AddAttribute(85, "Icon", "print");
                            button.AddAttribute(86, "Size", ButtonSize.Medium);
                            button.AddAttribute(87, "Shade", Shade.Lighter);
                            button.AddAttribute(88, "Variant", Variant.Flat);
                            button.AddAttribute(89, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ReportButtonClick(auditAction)));
                            // Stopping propagation keeps the button click from also counting as a
                            // click on the grid row.
                            button.AddEventStopPropagationAttribute(90, "onclick", true);
                            button.CloseComponent();
                        }));
                        columns.CloseComponent();

                        // Reusing sequence numbers 91–93 on every pass of the loop is allowed in
                        // Blazor: numbers mark a position in the code, not individual elements.
                        foreach (var gridColumn in gridColumns)
                        {
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_AuditActions.AuditAction>>(91);
                            columns.AddAttribute(92, "Property", gridColumn.Property);
                            columns.AddAttribute(93, "Title", gridColumn.Title);
                            columns.CloseComponent();
                        }

                        columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_AuditActions.AuditAction>>(94);
                        columns.AddAttribute(95, "Filterable", false);
                        columns.AddAttribute(96, "Sortable", false);
                        columns.AddAttribute(97, "Width", "70px");
                        columns.AddAttribute(98, "TextAlign", TextAlign.Center);
                        columns.AddAttribute(99, "Template", (RenderFragment<BriviTro.Models.AOL_AuditActions.AuditAction>)(auditAction => button =>
                        {
                            button.OpenComponent<RadzenButton>(100);
                            button.AddAttribute(101, "ButtonStyle", ButtonStyle.Danger);
                            button.AddAttribute(102, "Icon", "delete");
                            button.AddAttribute(103, "Size", ButtonSize.Medium);
                            button.AddAttribute(104, "Shade", Shade.Lighter);
                            button.AddAttribute(105, "Variant", Variant.Flat);
                            // The lambda captures the row's record so the delete handler knows
                            // which Id to remove.
                            button.AddAttribute(106, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, auditAction)));
                            button.AddEventStopPropagationAttribute(107, "onclick", true);
                            button.CloseComponent();
                        }));
                        columns.CloseComponent();
                    }));
                    // Stores the rendered grid instance in grid0; Search, AddButtonClick and
                    // GridDeleteButtonClick call methods on it and depend on this capture having
                    // happened.
                    column.AddComponentReferenceCapture(108, value => grid0 = (RadzenDataGrid<BriviTro.Models.AOL_AuditActions.AuditAction>)value);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
