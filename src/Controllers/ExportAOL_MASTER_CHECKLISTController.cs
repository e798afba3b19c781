/*
 * Exposes five checklist data sets as file downloads: executions, execution details, item masters,
 * masters and master equipments. Each set has a CSV action and an Excel action, ten in all. Every
 * action awaits the collection from the injected AOL_MASTER_CHECKLISTService, passes it with
 * Request.Query to ApplyQuery inherited from ExportController, and returns a FileStreamResult from
 * ToCSV or ToExcel. The actions share no state, so they can be called in any order.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_MASTER_CHECKLISTController : ExportController
    {
        private readonly BriviTro.Data.AOL_MASTER_CHECKLISTContext context;
        private readonly AOL_MASTER_CHECKLISTService service;

        /// <summary>
        /// The framework resolves the context and service from dependency injection when it creates
        /// the controller for a request.
        /// </summary>
        public ExportAOL_MASTER_CHECKLISTController(BriviTro.Data.AOL_MASTER_CHECKLISTContext context, AOL_MASTER_CHECKLISTService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Two routes map to one action. The plain path leaves fileName null. In the parenthesised
        /// path, the quoted value binds to fileName, e.g. checklistexecutions/csv(fileName='june')
        /// yields "june".
        /// </summary>
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutions/csv")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutions/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistExecutionsToCSV(string fileName = null)
        {
            // Awaiting here means ApplyQuery works on the returned result rather than on a pending
            // task.
            var items = await service.GetChecklistExecutions();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutions/excel")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutions/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistExecutionsToExcel(string fileName = null)
        {
            var items = await service.GetChecklistExecutions();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Execution details go through the same fetch, query and write steps under their own path
        /// segment, checklistexecutiondetails.
        /// </summary>
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutiondetails/csv")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutiondetails/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistExecutionDetailsToCSV(string fileName = null)
        {
            var items = await service.GetChecklistExecutionDetails();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutiondetails/excel")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistexecutiondetails/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistExecutionDetailsToExcel(string fileName = null)
        {
            var items = await service.GetChecklistExecutionDetails();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Checklist item masters are exported the same way; only the service method and the route
        /// segment change.
        /// </summary>
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistitemmasters/csv")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistitemmasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistItemMastersToCSV(string fileName = null)
        {
            var items = await service.GetChecklistItemMasters();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistitemmasters/excel")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistitemmasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistItemMastersToExcel(string fileName = null)
        {
            var items = await service.GetChecklistItemMasters();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Checklist masters follow the shared pattern, and the parenthesised route again allows
        /// the caller to choose the file name.
        /// </summary>
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasters/csv")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistMastersToCSV(string fileName = null)
        {
            var items = await service.GetChecklistMasters();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasters/excel")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistMastersToExcel(string fileName = null)
        {
            var items = await service.GetChecklistMasters();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Master equipments follow the same pattern; ApplyQuery receives the current request's
        /// query string, so filters in the URL carry into the file.
        /// </summary>
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasterequipments/csv")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasterequipments/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistMasterEquipmentsToCSV(string fileName = null)
        {
            var items = await service.GetChecklistMasterEquipments();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasterequipments/excel")]
        [HttpGet("/export/AOL_MASTER_CHECKLIST/checklistmasterequipments/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChecklistMasterEquipmentsToExcel(string fileName = null)
        {
            var items = await service.GetChecklistMasterEquipments();

            // Only the writer differs from the CSV action above; ToExcel gets the same queried
            // data and file name.
            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
