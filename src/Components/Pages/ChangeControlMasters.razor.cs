/*
 * Lists change control records for an authorized user, filtered by free text and by an optional
 * type taken from the query string, and lets the user add, edit, view, delete and export them. The
 * first call to OnInitializedAsync loads records into changeControlMasters. Search replaces that
 * list with a wider text match and then reruns OnInitializedAsync, which keeps the list and
 * narrows it by type. listQuery keeps the last text query so that ExportClick can combine it with
 * the grid's own filter. Row actions open a dialog, navigate to the edit or report page, or delete
 * through AOLCCFService and then reload the grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriviTro;
using BriviTro.Services;
using BriviTro.Models;
using BriviTro.Models.AOLCCF;
using Radzen;
using Radzen.Blazor;
using BriviTro.Components;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/change-control-masters")]
    public partial class ChangeControlMasters
    {
        /// <summary>
        /// Free-text term used by both queries. It starts empty, so the first load passes an empty
        /// term, which every non-null string contains.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Holds the last query sent to the service, set by the assignments inside Search and
        /// OnInitializedAsync. ExportClick reads it, so an export reuses the current text filter.
        /// </summary>
        protected Query listQuery;
        /// <summary>
        /// Rows shown by the grid. This is null only before the first load; after that,
        /// OnInitializedAsync keeps and narrows whatever is here instead of fetching again.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOLCCF.ChangeControlMaster> changeControlMasters;

        protected RadzenDataGrid<BriviTro.Models.AOLCCF.ChangeControlMaster> grid0;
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
        public AOLCCFService AOLCCFService { get; set; }


        /// <summary>
        /// Filled from the query string, for example ?type=overdue. It is compared after ToLower,
        /// so Overdue also works; an empty or unknown value leaves the list unfiltered.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string type { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            // Paging is reset before the new result is assigned, so the user is not left on a page
            // beyond the end of a shorter result.
            await grid0.GoToPage(0);

            // Matches the term against many more fields than the initial load, including the
            // review, approval, extension and closure fields. @0 is bound to search, so the text
            // is passed as a parameter and not written into the expression.
            var result = await AOLCCFService.GetChangeControlMasters(listQuery = new Query
            {
                Filter =
        $@"i => i.CcfNumber.Contains(@0) || 
            i.Site.Contains(@0) || 
            i.InitiationDepartment.Contains(@0) || 
            i.ProjectName.Contains(@0) || 
            i.ReferenceNumber.Contains(@0) || 
            i.DocumentTitle.Contains(@0) || 
            i.ChangeRelatedTo.Contains(@0) || 
            i.ChangeCategory.Contains(@0) || 
            i.ExistingProcedure.Contains(@0) || 
            i.ProposedChange.Contains(@0) || 
            i.ChangeReason.Contains(@0) || 
            i.LinkedDeviationCapa.Contains(@0) || 
            i.InitiatorName.Contains(@0) || 
            i.InitiatorImpactAssessment.Contains(@0) || 
            i.DeptHeadAssignedTo.Contains(@0) || 
            i.DeptHeadReviewStatus.Contains(@0) || 
            i.DeptHeadReviewedBy.Contains(@0) || 
            i.DeptHeadReviewComments.Contains(@0) || 
            i.DqaAssignedTo.Contains(@0) || 
            i.DqaReviewStatus.Contains(@0) || 
            i.DqaReviewedBy.Contains(@0) || 
            i.DqaReviewComments.Contains(@0) || 
            i.ChangeImplementable.Contains(@0) || 
            i.CftRequired.Contains(@0) || 
            i.CftAssignedTo.Contains(@0) || 
            i.CftReviewStatus.Contains(@0) || 
            i.CftReviewedBy.Contains(@0) || 
            i.CftDecision.Contains(@0) || 
            i.CftRemarks.Contains(@0) || 
            i.ChangeLevel.Contains(@0) || 
            i.ClosureTimeline.Contains(@0) || 
            i.PostImplementationReview.Contains(@0) || 
            i.Extension1Required.Contains(@0) || 
            i.Extension1Justification.Contains(@0) || 
            i.Extension1ApprovedBy.Contains(@0) || 
            i.Extension2Required.Contains(@0) || 
            i.Extension2Justification.Contains(@0) || 
            i.Extension2ApprovedBy.Contains(@0) || 
            i.Extension3Required.Contains(@0) || 
            i.Extension3Justification.Contains(@0) || 
            i.Extension3ApprovedBy.Contains(@0) || 
            i.FinalApprovalAssignedTo.Contains(@0) || 
            i.FinalApprovalStatus.Contains(@0) || 
            i.FinalApprovalReviewedBy.Contains(@0) || 
            i.FinalApprovalComments.Contains(@0) || 
            i.InitiatorClosingComments.Contains(@0) || 
            i.DocumentsUpdated.Contains(@0) || 
            i.TrainingCompleted.Contains(@0) || 
            i.ClosedWithinTimeline.Contains(@0) || 
            i.DelayJustification.Contains(@0) || 
            i.FinalDqaComments.Contains(@0) || 
            i.FinalConclusion.Contains(@0) || 
            i.WorkflowStatus.Contains(@0)",
                FilterParameters = new object[] { search },
            });
            changeControlMasters = result;

            // Called again so the type filter from the URL also applies to search results. Because
            // changeControlMasters is now non-null, it does not fetch a second time.
            await OnInitializedAsync();
        }

        

        protected override async Task OnInitializedAsync()
        {
            // A search has read its own (wider) result into changeControlMasters: the type filter below narrows that
            var baseResult = changeControlMasters ?? await AOLCCFService.GetChangeControlMasters(listQuery = new Query
            {
                Filter = $@"i => i.CcfNumber.Contains(@0) || i.Site.Contains(@0) || i.InitiationDepartment.Contains(@0) || i.ProjectName.Contains(@0) || i.ReferenceNumber.Contains(@0) || i.DocumentTitle.Contains(@0) || i.ChangeRelatedTo.Contains(@0) || i.ChangeCategory.Contains(@0) || i.ExistingProcedure.Contains(@0) || i.ProposedChange.Contains(@0) || i.ChangeReason.Contains(@0) || i.LinkedDeviationCapa.Contains(@0) || i.InitiatorName.Contains(@0) || i.WorkflowStatus.Contains(@0)",
                FilterParameters = new object[] { search },
            });

            var query = baseResult;

            // Only apply type-based filtering if 'type' has a value
            if (!string.IsNullOrEmpty(type))
            {
                switch (type.ToLower())
                {
                    case "review":
                        // These are case-sensitive substring matches, so a status can fall under
                        // more than one case. For example, "Approved after Review" appears under
                        // both review and approved.
                        query = query.Where(x =>
                            x.WorkflowStatus != null &&
                            (x.WorkflowStatus.Contains("Review") ||
                             x.WorkflowStatus.Contains("Pending") ||
                             x.WorkflowStatus.Contains("Open")));
                        break;

                    case "approved":
                        query = query.Where(x =>
                            x.WorkflowStatus != null &&
                            (x.WorkflowStatus.Contains("Approved") || x.WorkflowStatus.Contains("Closed")));
                        break;

                    case "overdue":
                        // A record is overdue once its created date is two calendar months or more
                        // before today; because the test is <=, a record created exactly two
                        // months ago is included. Records with no CreatedDate are never overdue,
                        // and any status containing Closed is left out.
                        query = query.Where(x => x.CreatedDate.HasValue &&
                                                 x.CreatedDate.Value.Date <= DateTime.Today.AddMonths(-2) &&
                                                 (string.IsNullOrEmpty(x.WorkflowStatus) || !x.WorkflowStatus.Contains("Closed")));
                        break;

                    case "assigned":
                        // Read once here, so the lambda compares against this captured name.
                        var loggedUser = Security.User?.Name;
                        // Only a status exactly equal to "Closed" is excluded here, unlike the
                        // Contains checks above, and a null status passes. Names match by
                        // substring, so a user named Ann also matches an assignment to Anna.
                        query = query.Where(x =>
                           
                            x.WorkflowStatus != "Closed" &&
                            (
                                (x.CftAssignedTo != null && x.CftAssignedTo.Contains(loggedUser)) ||
                                (x.DeptHeadAssignedTo != null && x.DeptHeadAssignedTo.Contains(loggedUser)) ||
                                (x.DqaAssignedTo != null && x.DqaAssignedTo.Contains(loggedUser))
                            )
                        );
                        break;
                }
            }

            // Where is deferred, so these filters, including the DateTime.Today cutoff, run each
            // time the grid enumerates the list, not at this point.
            changeControlMasters = query;
        }


        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // Awaiting OpenAsync waits until the dialog closes, so the grid reloads only after the
            // add dialog is finished.
            await DialogService.OpenAsync<AddChangeControlMaster>("Add ChangeControlMaster", null);
            await grid0.Reload();
        }

        

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOLCCF.ChangeControlMaster> args)
        {
            // forceLoad false and replace false give a client-side navigation that adds a history
            // entry, so Back returns to this list.
            NavigationManager.NavigateTo("/edit-change-control-master/" + args.Data.Id, false, false);
        }


        protected async Task ReportButtonClick(MouseEventArgs args, BriviTro.Models.AOLCCF.ChangeControlMaster changeControlMaster)
        {
            // Opens the report view for the clicked record's Id, with the same client-side
            // navigation and history entry as EditRow.
            NavigationManager.NavigateTo("/viewccf/" + changeControlMaster.Id, false, false);
        }
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOLCCF.ChangeControlMaster changeControlMaster)
        {
            try
            {
                // Confirm returns a nullable bool. Comparing it to true treats a dismissed dialog
                // (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?", "Confirm") == true)
                {
                    var deleteResult = await AOLCCFService.DeleteChangeControlMaster(changeControlMaster.Id);
                    // The grid is reloaded only when the service returns a result. A null result
                    // leaves the grid as it was and shows no message.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirm, the delete or the reload ends up here and is
                // shown as a notification instead of being rethrown.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ChangeControlMaster" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Both exports build the same query: the grid's filter combined with listQuery by
                // ListExport.Filter, the grid's current sort, and only the visible columns bound
                // to a property. A nested property such as Site.Name is selected as "Site.Name as
                // SiteName", so the exported column gets a flat name.
                await AOLCCFService.ExportChangeControlMastersToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChangeControlMasters");
            }

            // A null args means the main part of the split button was clicked, which exports
            // Excel. CSV runs only when it is chosen from the menu.
            if (args == null || args.Value == "xlsx")
            {
                await AOLCCFService.ExportChangeControlMastersToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChangeControlMasters");
            }
        }
    }
}
