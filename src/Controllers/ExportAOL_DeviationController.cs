/*
 * Serves HTTP GET downloads of deviation actions and deviation master tables, each as CSV or
 * Excel. Every action awaits the whole collection from AOL_DeviationService, passes it with the
 * request's query string to ApplyQuery inherited from ExportController, and gives that result to
 * the inherited ToCSV or ToExcel with the optional file name. Nothing is kept between requests
 * beyond the injected dependencies.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_DeviationController : ExportController
    {
        private readonly BriviTro.Data.AOL_DeviationContext context;
        private readonly AOL_DeviationService service;

        /// <summary>
        /// ASP.NET Core creates controllers through dependency injection, so both arguments are
        /// resolved from the container when a request is routed here.
        /// </summary>
        public ExportAOL_DeviationController(BriviTro.Data.AOL_DeviationContext context, AOL_DeviationService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Either route reaches this action. With the second route, the text between the quotes
        /// binds to fileName. For example, .../deviationactions/csv(fileName='q1') gives "q1",
        /// while the plain route leaves fileName at its default of null.
        /// </summary>
        [HttpGet("/export/AOL_Deviation/deviationactions/csv")]
        [HttpGet("/export/AOL_Deviation/deviationactions/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDeviationActionsToCSV(string fileName = null)
        {
            var items = await service.GetDeviationActions();

            // ApplyQuery receives the already awaited result, so query-string handling happens
            // only after the service call returns.
            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Deviation/deviationactions/excel")]
        [HttpGet("/export/AOL_Deviation/deviationactions/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDeviationActionsToExcel(string fileName = null)
        {
            var items = await service.GetDeviationActions();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Deviation/deviationmastertables/csv")]
        [HttpGet("/export/AOL_Deviation/deviationmastertables/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDeviationMasterTablesToCSV(string fileName = null)
        {
            var items = await service.GetDeviationMasterTables();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Takes the same path as the CSV master-table action; only the final writer, ToExcel,
        /// differs.
        /// </summary>
        [HttpGet("/export/AOL_Deviation/deviationmastertables/excel")]
        [HttpGet("/export/AOL_Deviation/deviationmastertables/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDeviationMasterTablesToExcel(string fileName = null)
        {
            var items = await service.GetDeviationMasterTables();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
