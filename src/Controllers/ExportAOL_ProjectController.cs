/*
 * Exports six project data sets over HTTP GET: approvals, closures, documents, tasks, validations
 * and project masters. Each is available as CSV or Excel, twelve actions in all. Every action
 * awaits the set from AOL_ProjectService, passes it with Request.Query to the inherited
 * ApplyQuery, and returns the file built by ToCSV or ToExcel. Each request is independent, and no
 * order of calls is required.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_ProjectController : ExportController
    {
        private readonly BriviTro.Data.AOL_ProjectContext context;
        private readonly AOL_ProjectService service;

        /// <summary>
        /// Both dependencies are supplied by ASP.NET Core's dependency injection when a request is
        /// dispatched to this controller.
        /// </summary>
        public ExportAOL_ProjectController(BriviTro.Data.AOL_ProjectContext context, AOL_ProjectService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Two routes map to one action. projectapprovals/csv leaves fileName null, while
        /// projectapprovals/csv(fileName='approved') binds "approved" from the quoted text.
        /// </summary>
        [HttpGet("/export/AOL_Project/projectapprovals/csv")]
        [HttpGet("/export/AOL_Project/projectapprovals/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectApprovalsToCSV(string fileName = null)
        {
            // The awaited result is what ApplyQuery sees, so query-string options apply after the
            // data is fetched.
            var items = await service.GetProjectApprovals();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projectapprovals/excel")]
        [HttpGet("/export/AOL_Project/projectapprovals/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectApprovalsToExcel(string fileName = null)
        {
            var items = await service.GetProjectApprovals();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Project closures use the same fetch, query and write sequence under their own route
        /// segment.
        /// </summary>
        [HttpGet("/export/AOL_Project/projectclosures/csv")]
        [HttpGet("/export/AOL_Project/projectclosures/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectClosuresToCSV(string fileName = null)
        {
            var items = await service.GetProjectClosures();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projectclosures/excel")]
        [HttpGet("/export/AOL_Project/projectclosures/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectClosuresToExcel(string fileName = null)
        {
            var items = await service.GetProjectClosures();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Project documents are exported in the same way; only the service method and path segment
        /// change.
        /// </summary>
        [HttpGet("/export/AOL_Project/projectdocuments/csv")]
        [HttpGet("/export/AOL_Project/projectdocuments/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectDocumentsToCSV(string fileName = null)
        {
            var items = await service.GetProjectDocuments();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projectdocuments/excel")]
        [HttpGet("/export/AOL_Project/projectdocuments/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectDocumentsToExcel(string fileName = null)
        {
            var items = await service.GetProjectDocuments();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Project tasks follow the shared pattern, and the parenthesised route again lets the
        /// caller name the file.
        /// </summary>
        [HttpGet("/export/AOL_Project/projecttasks/csv")]
        [HttpGet("/export/AOL_Project/projecttasks/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectTasksToCSV(string fileName = null)
        {
            var items = await service.GetProjectTasks();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projecttasks/excel")]
        [HttpGet("/export/AOL_Project/projecttasks/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectTasksToExcel(string fileName = null)
        {
            var items = await service.GetProjectTasks();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Project validations reuse the pattern; query-string parameters on the URL reach
        /// ApplyQuery through Request.Query.
        /// </summary>
        [HttpGet("/export/AOL_Project/projectvalidations/csv")]
        [HttpGet("/export/AOL_Project/projectvalidations/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectValidationsToCSV(string fileName = null)
        {
            var items = await service.GetProjectValidations();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projectvalidations/excel")]
        [HttpGet("/export/AOL_Project/projectvalidations/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectValidationsToExcel(string fileName = null)
        {
            var items = await service.GetProjectValidations();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// The path segment is projectsmasters, matching the service method GetProjectsMasters.
        /// </summary>
        [HttpGet("/export/AOL_Project/projectsmasters/csv")]
        [HttpGet("/export/AOL_Project/projectsmasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectsMastersToCSV(string fileName = null)
        {
            var items = await service.GetProjectsMasters();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Project/projectsmasters/excel")]
        [HttpGet("/export/AOL_Project/projectsmasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportProjectsMastersToExcel(string fileName = null)
        {
            var items = await service.GetProjectsMasters();

            // Only the writer differs from the CSV action above; ToExcel receives the same queried
            // data and file name.
            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
