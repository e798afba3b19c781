/*
 * Code-behind for an authorized Radzen page that lists project documents. It loads documents
 * through the project service with one search text matched against eight string columns, then
 * narrows the result in memory to a single document type. That type can come from the "filter"
 * query string on first load or from the dropdown later. Search, type change, add and delete all
 * query the service again and reapply the type, sharing the search and SelectedDocumentType
 * fields. Export builds its own query from the grid's current filter, sort order and visible
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Route("/project-documents")]
    public partial class ProjectDocuments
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
        public AOL_ProjectService AOL_ProjectService { get; set; }

        /// <summary>
        /// Read from the "filter" query-string value and treated as a document type, not as search
        /// text; it is used only during initialization.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "filter")]
        public string Filter { get; set; }

       

        /// <summary>
        /// Rows bound to grid0; each refresh replaces the whole sequence rather than editing it.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Project.ProjectDocument> projectDocuments;

        protected RadzenDataGrid<BriviTro.Models.AOL_Project.ProjectDocument> grid0;

        /// <summary>
        /// Last text typed into the search box, kept so that later type changes and refreshes query
        /// with the same text.
        /// </summary>
        protected string search = "";
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Moving to the first page before the data is replaced keeps the grid from staying on
            // a page past the end of a smaller result.
            await grid0.GoToPage(0);

            // The single parameter @0 is shared by every column test, so a row is kept when any
            // one of the eight columns contains the search text.
            projectDocuments = await AOL_ProjectService.GetProjectDocuments(new Query
            {
                Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.DocumentType.Contains(@0) || i.DocumentName.Contains(@0) || i.Version.Contains(@0) || i.Status.Contains(@0) || i.UploadedBy.Contains(@0) || i.Remarks.Contains(@0)",
                FilterParameters = new object[] { search },
            });

            // The type is checked with exact, case-sensitive equality after the server query, so
            // the search never drops the chosen type.
            if (!string.IsNullOrWhiteSpace(SelectedDocumentType))
            {
                projectDocuments = projectDocuments
                    .Where(x => x.DocumentType == SelectedDocumentType)
                    .ToList();
            }
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Filled only in OnInitializedAsync, so types added or removed later do not show up until
        /// the page loads again.
        /// </summary>
        protected List<string> DocumentTypes = new();

        protected string? SelectedDocumentType;
        protected override async Task OnInitializedAsync()
        {
            projectDocuments = await AOL_ProjectService.GetProjectDocuments(new Query
            {
                Filter = $@"i => i.ProjectId.Contains(@0) || i.ProjectTitle.Contains(@0) || i.DocumentType.Contains(@0) || i.DocumentName.Contains(@0) || i.Version.Contains(@0) || i.Status.Contains(@0) || i.UploadedBy.Contains(@0) || i.Remarks.Contains(@0)",
                FilterParameters = new object[] { search },
            });

            // Distinct, non-blank types in sorted order; for example "Report", "Drawing",
            // "Report", " " becomes "Drawing", "Report".
            DocumentTypes = projectDocuments
                .Where(x => !string.IsNullOrWhiteSpace(x.DocumentType))
                .Select(x => x.DocumentType)
                .Distinct()
                .OrderBy(x => x)
                .ToList();

            // This runs after DocumentTypes is built, so the dropdown still lists every type when
            // the URL preselects one.
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                SelectedDocumentType = Filter;

                projectDocuments = projectDocuments
                    .Where(x => x.DocumentType == Filter)
                    .ToList();
            }
        }

        protected async Task DocumentTypeChanged(object value)
        {
            // Clearing the dropdown passes null, which leaves SelectedDocumentType null and turns
            // off type filtering.
            SelectedDocumentType = value?.ToString();

            var query = await AOL_ProjectService.GetProjectDocuments(new Query
            {
                Filter = $@"i => i.ProjectId.Contains(@0) ||
                                    i.ProjectTitle.Contains(@0) ||
                                    i.DocumentType.Contains(@0) ||
                                    i.DocumentName.Contains(@0) ||
                                    i.Version.Contains(@0) ||
                                    i.Status.Contains(@0) ||
                                    i.UploadedBy.Contains(@0) ||
                                    i.Remarks.Contains(@0)",
                FilterParameters = new object[] { search }
            });

            var filteredQuery = query;

            if (!string.IsNullOrWhiteSpace(SelectedDocumentType))
            {
                // This Where is deferred and only runs when ToList is called below.
                filteredQuery = filteredQuery
                    .Where(x => x.DocumentType == SelectedDocumentType);
            }

            projectDocuments = filteredQuery.ToList();

            // Reload makes the grid render the newly assigned collection.
            await grid0.Reload();
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddProjectDocument>("Add Document", null, new DialogOptions { Resizable = false, Draggable = false });
            // After the dialog closes, whatever its result, the list is refreshed with the current
            // type.
            await DocumentTypeChanged(SelectedDocumentType);
        }
        private async Task ViewProjectDocumentsFile(int id)
        {
            // The API path is resolved against the app's base URI, and the file opens in a new
            // browser tab through window.open.
            string url = NavigationManager.ToAbsoluteUri($"api/upload/project-file/{id}").ToString();
            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Project.ProjectDocument> args)
        {
            // Passes the row's Id to the edit dialog as its "Id" parameter.
            var dialogResult = await DialogService.OpenAsync<EditProjectDocument>("Edit Document", new Dictionary<string, object> { { "Id", args.Data.Id } }, new DialogOptions { Resizable = false, Draggable = false });

        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Project.ProjectDocument projectDocument)
        {
            try
            {
                // Confirm returns a nullable bool, so closing the dialog without answering counts
                // as a cancel.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ProjectService.DeleteProjectDocument(id: projectDocument.Id);

                    // The list is refreshed only when the service returns a non-null result.
                    if (deleteResult != null)
                    {
                        await DocumentTypeChanged(SelectedDocumentType);

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the confirm, delete or refresh step ends here, and the user
                // sees only a generic message.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = @"Error",
                    Detail = $"Unable to delete ProjectDocument"
                });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // An empty grid filter becomes "true" so every row is exported. Dotted column
                // properties get an alias, so "Project.Title" is selected as "Project.Title as
                // ProjectTitle".
                await AOL_ProjectService.ExportProjectDocumentsToCSV(new Query
{
	Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
	OrderBy = $@"{grid0.Query.OrderBy}",
	Expand = "",
	Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ProjectDocuments");
            }

            // A null item is also sent to the Excel export.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_ProjectService.ExportProjectDocumentsToExcel(new Query
{
	Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
	OrderBy = $@"{grid0.Query.OrderBy}",
	Expand = "",
	Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "ProjectDocuments");
            }
        }
    }
}
