/*
 * Serves PR/PO tracking records as CSV or Excel downloads. Both actions await the records from
 * AOL_PRPOService, run them with the request's query string through the inherited ApplyQuery, and
 * return the file from ToCSV or ToExcel.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_PRPOController : ExportController
    {
        private readonly BriviTro.Data.AOL_PRPOContext context;
        private readonly AOL_PRPOService service;

        public ExportAOL_PRPOController(BriviTro.Data.AOL_PRPOContext context, AOL_PRPOService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// fileName is bound only by the second route, e.g. csv(fileName='orders') gives "orders";
        /// otherwise it is null.
        /// </summary>
        [HttpGet("/export/AOL_PRPO/prpotrackings/csv")]
        [HttpGet("/export/AOL_PRPO/prpotrackings/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportPrpoTrackingsToCSV(string fileName = null)
        {
            var items = await service.GetPrpoTrackings();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_PRPO/prpotrackings/excel")]
        [HttpGet("/export/AOL_PRPO/prpotrackings/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportPrpoTrackingsToExcel(string fileName = null)
        {
            var items = await service.GetPrpoTrackings();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
