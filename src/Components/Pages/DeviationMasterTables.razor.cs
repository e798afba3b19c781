/*
 * Shows deviation records in a Radzen data grid, with the whole page built in code through
 * RenderTreeBuilder and not in Razor markup. OnInitializedAsync loads every record from
 * AOL_DeviationService, and FilterByType then narrows them by the "type" query parameter. Each
 * keystroke in the search box runs a fresh service query with a text filter, and the type
 * narrowing is applied again on top of it. The grid reference grid0 is captured during rendering,
 * so Search, AddButtonClick, deletion and export only work once the grid has rendered. listQuery
 * keeps the last search query so that exports can include it, and row actions move to the view or
 * edit routes.
 */
using BriviTro.Models.AOL_Deviation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authorized users can reach the page; the route below is its sole address, and the
    /// "type" query string narrows the list shown.
    /// </summary>
    [Authorize]
    [Route("/deviation-master-tables")]
    public class DeviationMasterTables : ComponentBase
    {
        /// <summary>
        /// Bound to the grid's Data attribute and replaced wholesale on load and on each search; it
        /// holds the IQueryable from FilterByType, so the Where clauses run only when the grid
        /// enumerates it.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Deviation.DeviationMasterTable> deviationMasterTables;

        /// <summary>
        /// Set by the reference capture in BuildGrid, so it stays null until the grid has rendered
        /// once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_Deviation.DeviationMasterTable> grid0;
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
        public AOL_DeviationService AOL_DeviationService { get; set; }

        /// <summary>
        /// Read from the query string, so "?type=overdue" picks the overdue branch in FilterByType;
        /// a missing or unrecognized value leaves the list unfiltered.
        /// </summary>
        [SupplyParameterFromQuery]
        public string type { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }
        protected string search = "";
        /// <summary>
        /// Null until the first search, then the query that search used; ExportClick passes it
        /// along with the grid's own filter so that exports can include the search.
        /// </summary>
        protected Query listQuery;
        /// <summary>
        /// Runs on every oninput event, so each keystroke sends a new query to the service, and the
        /// result is then passed through FilterByType so that the page's type restriction survives
        /// the search.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Moves the grid back to the first page before new data arrives, so a shorter result
            // is not shown from a page index that no longer exists.
            await grid0.GoToPage(0);

            // The assignment inside the call also stores the query in listQuery; the dynamic LINQ
            // filter ORs a Contains test over the string columns, so typing "QA" keeps any row
            // where any listed column contains "QA". A new string column must be added to this
            // filter to become searchable.
            deviationMasterTables = FilterByType(await AOL_DeviationService.GetDeviationMasterTables(listQuery = new Query
            {
                Filter = @"i => i.DeviationNumber.Contains(@0) || i.Site.Contains(@0) || i.InitiatorDepartment.Contains(@0) || i.ChangeRelatedTo.Contains(@0) || i.ChangeRelatedRemark.Contains(@0) || i.ReferenceType.Contains(@0) || i.ReferenceRemark.Contains(@0) || i.DeviationDescription.Contains(@0) || i.ImmediateActionTaken.Contains(@0) || i.InitiatedBy.Contains(@0) || i.PreliminaryAssignedTo.Contains(@0) || i.PreliminaryReviewStatus.Contains(@0) || i.PreliminaryReviewedBy.Contains(@0) || i.ReviewDocumentDetails.Contains(@0) || i.EquipmentImpact.Contains(@0) || i.EquipmentImpactRemark.Contains(@0) || i.CalibrationMaintenanceCheck.Contains(@0) || i.CalibrationRemark.Contains(@0) || i.DocumentImpact.Contains(@0) || i.DocumentImpactRemark.Contains(@0) || i.AdditionalTestingRequired.Contains(@0) || i.AdditionalTestingRemark.Contains(@0) || i.ValidationImpact.Contains(@0) || i.ValidationImpactDetails.Contains(@0) || i.OthersRemark.Contains(@0) || i.RootCauseInitial.Contains(@0) || i.ImpactAssessmentBy.Contains(@0) || i.HodAssignedTo.Contains(@0) || i.HodReviewStatus.Contains(@0) || i.HodReviewedBy.Contains(@0) || i.HodComments.Contains(@0) || i.DqaAssignedTo.Contains(@0) || i.DqaReviewStatus.Contains(@0) || i.DqaReviewedBy.Contains(@0) || i.SimilarDeviation.Contains(@0) || i.SimilarDeviationReference.Contains(@0) || i.DqaComments.Contains(@0) || i.InitialCategorization.Contains(@0) || i.InvestigationRequired.Contains(@0) || i.DqaHeadName.Contains(@0) || i.RootCauseFinal.Contains(@0) || i.RiskImpactAssessment.Contains(@0) || i.InitiatorHodName.Contains(@0) || i.CftRequired.Contains(@0) || i.CftAssignedTo.Contains(@0) || i.CftReviewStatus.Contains(@0) || i.CftReviewedBy.Contains(@0) || i.CftComments.Contains(@0) || i.CapaRequired.Contains(@0) || i.CapaReviewStatus.Contains(@0) || i.CapaReviewedBy.Contains(@0) || i.InvestigationAdequate.Contains(@0) || i.FurtherInvestigationDetails.Contains(@0) || i.FurtherInvestigationReview.Contains(@0) || i.FinalCategorization.Contains(@0) || i.FinalDqaComments.Contains(@0) || i.InvestigationCapaApprovedBy.Contains(@0) || i.Extension1Required.Contains(@0) || i.Extension1Justification.Contains(@0) || i.Extension1ApprovedBy.Contains(@0) || i.Extension2Required.Contains(@0) || i.Extension2Justification.Contains(@0) || i.Extension2ApprovedBy.Contains(@0) || i.Extension3Required.Contains(@0) || i.Extension3Justification.Contains(@0) || i.Extension3ApprovedBy.Contains(@0) || i.ClosedWithinTimeline.Contains(@0) || i.FinalClosureRemark.Contains(@0) || i.ClosureBy.Contains(@0) || i.WorkflowStatus.Contains(@0)",
                FilterParameters = new object[] { search },
            }));
        }
        /// <summary>
        /// The first load uses an empty Query, so no search text applies yet; only the type
        /// restriction narrows the result.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The service result is used as an IQueryable, which is what lets FilterByType compose
            // Where clauses onto it.
            var result = await AOL_DeviationService.GetDeviationMasterTables(new Query());

            deviationMasterTables = FilterByType(result);
        }

        /// <summary>
        /// Adds at most one Where clause chosen by the exact, case-sensitive value of type
        /// ("review", "approved", "overdue" or "assigned"); any other value, null or empty returns
        /// the query unchanged.
        /// </summary>
        private IQueryable<BriviTro.Models.AOL_Deviation.DeviationMasterTable> FilterByType(IQueryable<BriviTro.Models.AOL_Deviation.DeviationMasterTable> result)
        {

            // "Review" with a capital letter does not match any branch and falls through to the
            // unfiltered result.
            if (!string.IsNullOrEmpty(type))
            {
                if (type == "review")
                {
                    // Substring tests, so a status such as "Pending HOD Review" qualifies; a null
                    // status is excluded by the null check before Contains.
                    result = result.Where(x =>
                        x.WorkflowStatus != null &&
                        (x.WorkflowStatus.Contains("Review") ||
                         x.WorkflowStatus.Contains("Pending") ||
                         x.WorkflowStatus.Contains("Open")));
                }
                else if (type == "approved")
                {
                    // A status containing both "Review" and "Approved" satisfies this branch as
                    // well as the review branch, so one record can appear under both types.
                    result = result.Where(x =>
                        x.WorkflowStatus != null &&
                        (x.WorkflowStatus.Contains("Approved") ||
                         x.WorkflowStatus.Contains("Closed")));
                }
                else if (type == "overdue")
                {
                    // Only the date part is compared, so a ClosureDate two days before today with
                    // status "Open" is included, while a ClosureDate of today is not; a record
                    // without a ClosureDate never counts as overdue, and a null status counts as
                    // not closed.
                    result = result.Where(x =>
                        x.ClosureDate.HasValue &&
                        x.ClosureDate.Value.Date < DateTime.Today &&
                        (x.WorkflowStatus == null || !x.WorkflowStatus.Contains("Closed")));
                }
                else if (type == "assigned")
                {
                    // The null-conditional operator gives null when Security.User is null.
                    var loggedUser = Security.User?.Name;

                    // Only the exact status "Closed" is excluded here, unlike the substring test
                    // in the overdue branch; the user name is matched as a substring of each of
                    // the three assignee fields, so a field listing several names still matches.
                    result = result.Where(x =>
       x.WorkflowStatus != "Closed" &&
       (
           (x.PreliminaryAssignedTo != null && x.PreliminaryAssignedTo.Contains(loggedUser)) ||
           (x.HodAssignedTo != null && x.HodAssignedTo.Contains(loggedUser)) ||
           (x.DqaAssignedTo != null && x.DqaAssignedTo.Contains(loggedUser))
       )
   );
                }
            }

            // Still unexecuted; the caller stores it and the grid enumerates it later.
            return result;
        }
        /// <summary>
        /// Opens the add dialog as a fixed, non-draggable window and waits until it closes before
        /// refreshing.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddDeviationMasterTable>("Add DeviationMasterTable", null, new DialogOptions { Resizable = false, Draggable = false });
            // Reloading after the dialog closes makes the grid re-read its data, so a record added
            // in the dialog can appear.
            await grid0.Reload();
        }
        /// <summary>
        /// Marked async only so that it fits the Func&lt;MouseEventArgs, Task&gt; that
        /// BuildRowButton expects; it navigates to the view page for the record's Id.
        /// </summary>
        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Deviation.DeviationMasterTable deviationMasterTable)
        {
            NavigationManager.NavigateTo($"/viewdev/{deviationMasterTable.Id}");
        }

        /// <summary>
        /// Bound to the grid's RowDoubleClick, so double-clicking a row opens the edit page for
        /// that row's Id.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Deviation.DeviationMasterTable> args)
        {
            NavigationManager.NavigateTo($"/edit-deviation-master-table/{args.Data.Id}");
        }

        /// <summary>
        /// Deletes one record after confirmation; any exception from the confirm or delete call
        /// ends in an error notification and leaves the grid as it was.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Deviation.DeviationMasterTable deviationMasterTable)
        {
            try
            {
                // Confirm yields a nullable bool, and comparing with true treats a dismissed
                // dialog (null) the same as "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_DeviationService.DeleteDeviationMasterTable(id: deviationMasterTable.Id);
                    // The grid is reloaded only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // The exception is dropped, so the user sees only this general message.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete DeviationMasterTable" });
            }
        }

        /// <summary>
        /// Picks the export format from the split-button item's Value; "csv" gives CSV, and "xlsx"
        /// or a null item gives Excel, so each click produces a single export.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // The export mirrors the grid's current view: ListExport.Filter receives the
                // grid's filter and listQuery, OrderBy takes the grid's sorting, and Select names
                // only visible columns that have a Property. A nested property such as "Site.Name"
                // becomes "Site.Name as SiteName" so the projected name has no dot, and the button
                // columns without a Property are left out.
                await AOL_DeviationService.ExportDeviationMasterTablesToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "DeviationMasterTables");
            }

            // Checked separately from the CSV branch, but the values exclude each other, so both
            // never run for the same item.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_DeviationService.ExportDeviationMasterTablesToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "DeviationMasterTables");
            }
        }

        /// <summary>
        /// Drives one grid column per entry, in this order; Property must match a
        /// DeviationMasterTable member name because the grid binds by name, and Title is the header
        /// text. An entry added here also reaches exports, because the export Select is built from
        /// the visible grid columns.
        /// </summary>
        private static readonly (string Property, string Title)[] dataColumns = new[]
        {
            ("Id", "Id"),
            ("DeviationNumber", "Deviation Number"),
            ("Site", "Site"),
            ("DeviationOccurredDate", "Deviation Occurred Date"),
            ("DeviationIdentifiedDate", "Deviation Identified Date"),
            ("InitiatorDepartment", "Initiator Department"),
            ("ChangeRelatedTo", "Change Related To"),
            ("ChangeRelatedRemark", "Change Related Remark"),
            ("ReferenceType", "Reference Type"),
            ("ReferenceRemark", "Reference Remark"),
            ("DeviationDescription", "Deviation Description"),
            ("ImmediateActionTaken", "Immediate Action Taken"),
            ("InitiatedBy", "Initiated By"),
            ("InitiatedSignDate", "Initiated Sign Date"),
            ("PreliminaryAssignedTo", "Preliminary Assigned To"),
            ("PreliminaryReviewStatus", "Preliminary Review Status"),
            ("PreliminaryReviewedBy", "Preliminary Reviewed By"),
            ("PreliminaryReviewDateTime", "Preliminary Review Date Time"),
            ("ReviewDocumentDetails", "Review Document Details"),
            ("EquipmentImpact", "Equipment Impact"),
            ("EquipmentImpactRemark", "Equipment Impact Remark"),
            ("CalibrationMaintenanceCheck", "Calibration Maintenance Check"),
            ("CalibrationRemark", "Calibration Remark"),
            ("DocumentImpact", "Document Impact"),
            ("DocumentImpactRemark", "Document Impact Remark"),
            ("AdditionalTestingRequired", "Additional Testing Required"),
            ("AdditionalTestingRemark", "Additional Testing Remark"),
            ("ValidationImpact", "Validation Impact"),
            ("ValidationImpactDetails", "Validation Impact Details"),
            ("OthersRemark", "Others Remark"),
            ("RootCauseInitial", "Root Cause Initial"),
            ("ImpactAssessmentBy", "Impact Assessment By"),
            ("ImpactAssessmentSignDate", "Impact Assessment Sign Date"),
            ("HodAssignedTo", "Hod Assigned To"),
            ("HodReviewStatus", "Hod Review Status"),
            ("HodReviewedBy", "Hod Reviewed By"),
            ("HodReviewDateTime", "Hod Review Date Time"),
            ("HodComments", "Hod Comments"),
            ("DqaAssignedTo", "Dqa Assigned To"),
            ("DqaReviewStatus", "Dqa Review Status"),
            ("DqaReviewedBy", "Dqa Reviewed By"),
            ("DqaReviewDateTime", "Dqa Review Date Time"),
            ("SimilarDeviation", "Similar Deviation"),
            ("SimilarDeviationReference", "Similar Deviation Reference"),
            ("DqaComments", "Dqa Comments"),
            ("InitialCategorization", "Initial Categorization"),
            ("InvestigationRequired", "Investigation Required"),
            ("DqaHeadName", "Dqa Head Name"),
            ("DqaHeadSignDate", "Dqa Head Sign Date"),
            ("RootCauseFinal", "Root Cause Final"),
            ("RiskImpactAssessment", "Risk Impact Assessment"),
            ("InitiatorHodName", "Initiator Hod Name"),
            ("InitiatorHodSignDate", "Initiator Hod Sign Date"),
            ("CftRequired", "Cft Required"),
            ("CftAssignedTo", "Cft Assigned To"),
            ("CftReviewStatus", "Cft Review Status"),
            ("CftReviewedBy", "Cft Reviewed By"),
            ("CftReviewDateTime", "Cft Review Date Time"),
            ("CftComments", "Cft Comments"),
            ("CapaRequired", "Capa Required"),
            ("CapaReviewStatus", "Capa Review Status"),
            ("CapaReviewedBy", "Capa Reviewed By"),
            ("CapaReviewDateTime", "Capa Review Date Time"),
            ("InvestigationAdequate", "Investigation Adequate"),
            ("FurtherInvestigationDetails", "Further Investigation Details"),
            ("FurtherInvestigationReview", "Further Investigation Review"),
            ("FinalCategorization", "Final Categorization"),
            ("FinalDqaComments", "Final Dqa Comments"),
            ("InvestigationCapaApprovedBy", "Investigation Capa Approved By"),
            ("InvestigationCapaApprovalDate", "Investigation Capa Approval Date"),
            ("Extension1Required", "Extension1 Required"),
            ("Extension1Justification", "Extension1 Justification"),
            ("Extension1TargetDate", "Extension1 Target Date"),
            ("Extension1ApprovedBy", "Extension1 Approved By"),
            ("Extension1ApprovalDateTime", "Extension1 Approval Date Time"),
            ("Extension2Required", "Extension2 Required"),
            ("Extension2Justification", "Extension2 Justification"),
            ("Extension2TargetDate", "Extension2 Target Date"),
            ("Extension2ApprovedBy", "Extension2 Approved By"),
            ("Extension2ApprovalDateTime", "Extension2 Approval Date Time"),
            ("Extension3Required", "Extension3 Required"),
            ("Extension3Justification", "Extension3 Justification"),
            ("Extension3TargetDate", "Extension3 Target Date"),
            ("Extension3ApprovedBy", "Extension3 Approved By"),
            ("Extension3ApprovalDateTime", "Extension3 Approval Date Time"),
            ("ClosedWithinTimeline", "Closed Within Timeline"),
            ("FinalClosureRemark", "Final Closure Remark"),
            ("ClosureBy", "Closure By"),
            ("ClosureDate", "Closure Date"),
            ("WorkflowStatus", "Workflow Status"),
            ("CreatedDate", "Created Date"),
            ("LastUpdatedDate", "Last Updated Date"),
        };

        /// <summary>
        /// Builds the page by hand: the title, then a stack holding the header row, the search box
        /// and the grid row. Sequence numbers are fixed per source position so Blazor's diff can
        /// match output between renders, and each nested RenderFragment gets its own builder, which
        /// is why numbering restarts inside BuildHeader and BuildGrid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sets the browser tab title through PageTitle.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DeviationMasterTables")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                // The method group converts to RenderFragment, so BuildHeader receives the row's
                // builder when the row renders its content.
                stack.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // Bound to oninput and not onchange, so Search runs as the user types and not only
                // when the box loses focus.
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", 12);
                    // The grid sits in a full-width column on medium screens and above.
                    row.AddAttribute(17, "ChildContent", (RenderFragment)BuildGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two columns that are full width on small screens and half width from medium up
        /// (Size 12, SizeMD 6): the page heading on the left and the action buttons aligned right.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddAttribute(1, "Size", 12);
            row.AddAttribute(2, "SizeMD", 6);
            row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddAttribute(5, "Text", "Deviation Master");
                column.AddAttribute(6, "TextStyle", TextStyle.H5);
                // Rendered as an h1 element but styled at H5 size, so the document structure and
                // the visual size differ.
                column.AddAttribute(7, "TagName", TagName.H1);
                column.AddAttribute(8, "Style", "margin: 0");
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(9);
            row.AddAttribute(10, "Size", 12);
            row.AddAttribute(11, "SizeMD", 6);
            row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddAttribute(14, "Orientation", Orientation.Horizontal);
                column.AddAttribute(15, "AlignItems", AlignItems.Center);
                column.AddAttribute(16, "JustifyContent", JustifyContent.End);
                column.AddAttribute(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(19);
                    buttons.AddAttribute(20, "Icon", "get_app");
                    buttons.AddAttribute(21, "Text", "Export");
                    // The split button passes the chosen item to ExportClick.
                    buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(23, "Variant", Variant.Flat);
                    buttons.AddAttribute(24, "Shade", Shade.Default);
                    buttons.AddAttribute(25, "ChildContent", (RenderFragment)(items =>
                    {
                        // The Value strings here are the exact strings ExportClick compares
                        // against.
                        items.OpenComponent<RadzenSplitButtonItem>(26);
                        items.AddAttribute(27, "Text", "Excel");
                        items.AddAttribute(28, "Value", "xlsx");
                        items.CloseComponent();

                        items.OpenComponent<RadzenSplitButtonItem>(29);
                        items.AddAttribute(30, "Text", "CSV");
                        items.AddAttribute(31, "Value", "csv");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(32);
                    buttons.AddAttribute(33, "Icon", "add_circle_outline");
                    buttons.AddAttribute(34, "Text", "Add");
                    buttons.AddAttribute(35, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(36, "Variant", Variant.Flat);
                    // With Visible set to false the Add button is not rendered, so AddButtonClick
                    // has no way to be triggered from this page.
                    buttons.AddAttribute(37, "Visible", false);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        /// <summary>
        /// Configures the grid with filtering, sorting and paging at five rows per page, and wires
        /// row double-click to EditRow.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<BriviTro.Models.AOL_Deviation.DeviationMasterTable>>(0);
            column.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddAttribute(2, "ColumnWidth", "200px");
            column.AddAttribute(3, "AllowFiltering", true);
            column.AddAttribute(4, "AllowPaging", true);
            column.AddAttribute(5, "AllowSorting", true);
            column.AddAttribute(6, "ShowPagingSummary", true);
            column.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // Read on every render, so a new deviationMasterTables assigned in Search or
            // OnInitializedAsync reaches the grid on the render that follows.
            column.AddAttribute(8, "Data", deviationMasterTables);
            column.AddAttribute(9, "PageSize", 5);
            column.AddAttribute(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.AOL_Deviation.DeviationMasterTable>>(this, EditRow));
            column.AddAttribute(11, "Columns", (RenderFragment)BuildGridColumns);
            // Stores the live grid instance in grid0 each time the grid renders; the other
            // handlers depend on it.
            column.AddComponentReferenceCapture(12, value => grid0 = (RadzenDataGrid<BriviTro.Models.AOL_Deviation.DeviationMasterTable>)value);
            column.CloseComponent();
        }

        /// <summary>
        /// Emits a leading View/Print column, one data column per dataColumns entry, then a
        /// trailing delete column.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Deviation.DeviationMasterTable>>(0);
            columns.AddAttribute(1, "Title", "View/Print");
            columns.AddAttribute(2, "Filterable", false);
            columns.AddAttribute(3, "Sortable", false);
            columns.AddAttribute(4, "Width", "100px");
            columns.AddAttribute(5, "TextAlign", TextAlign.Center);
            // The row template closes over the row's item, so each print button navigates to its
            // own record.
            columns.AddAttribute(6, "Template", (RenderFragment<BriviTro.Models.AOL_Deviation.DeviationMasterTable>)(deviationMasterTable => button =>
                BuildRowButton(button, ButtonStyle.Primary, "print", args => ReportButtonClick(args, deviationMasterTable))));
            columns.CloseComponent();

            // Sequence numbers 7 to 9 repeat on every pass, and the fixed order of dataColumns
            // keeps each pass aligned with the same column across renders.
            foreach (var (property, title) in dataColumns)
            {
                columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Deviation.DeviationMasterTable>>(7);
                columns.AddAttribute(8, "Property", property);
                columns.AddAttribute(9, "Title", title);
                columns.CloseComponent();
            }

            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.AOL_Deviation.DeviationMasterTable>>(10);
            columns.AddAttribute(11, "Filterable", false);
            columns.AddAttribute(12, "Sortable", false);
            columns.AddAttribute(13, "Width", "70px");
            columns.AddAttribute(14, "TextAlign", TextAlign.Center);
            // Same template pattern as the print column, but with the danger style and the
            // confirm-then-delete handler.
            columns.AddAttribute(15, "Template", (RenderFragment<BriviTro.Models.AOL_Deviation.DeviationMasterTable>)(deviationMasterTable => button =>
                BuildRowButton(button, ButtonStyle.Danger, "delete", args => GridDeleteButtonClick(args, deviationMasterTable))));
            columns.CloseComponent();
        }

        /// <summary>
        /// Shared by the print and delete buttons. EventCallback.Factory.Create ties the click to
        /// this component so it re-renders after the handler, and stopping onclick propagation
        /// keeps button clicks from reaching the grid row, whose double-click opens the edit page.
        /// </summary>
        private void BuildRowButton(RenderTreeBuilder builder, ButtonStyle buttonStyle, string icon, Func<MouseEventArgs, Task> click)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddAttribute(1, "ButtonStyle", buttonStyle);
            builder.AddAttribute(2, "Icon", icon);
            builder.AddAttribute(3, "Size", ButtonSize.Medium);
            builder.AddAttribute(4, "Shade", Shade.Default);
            builder.AddAttribute(5, "Variant", Variant.Flat);
            builder.AddAttribute(6, "Click", EventCallback.Factory.Create(this, click));
            builder.AddEventStopPropagationAttribute(7, "onclick", true);
            builder.CloseComponent();
        }
    }
}
