/*
 * Serves ticket exports over HTTP GET. Each action loads tickets from the injected service, passes
 * them with the request's query string through the inherited ApplyQuery, and returns the file
 * built by ToCSV or ToExcel.
 */
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_TICKET;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;

namespace BriviTro.Controllers
{
    public class ExportAOL_TICKETController : ExportController
    {
        private readonly BriviTro.Data.AOL_TICKETContext context;
        private readonly AOL_TICKETService service;

        public ExportAOL_TICKETController(BriviTro.Data.AOL_TICKETContext context, AOL_TICKETService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Two routes map to this action. The second takes the download name from the URL segment;
        /// under the first, fileName stays null.
        /// </summary>
        [HttpGet("/export/AOL_TICKET/tickets/csv")]
        [HttpGet("/export/AOL_TICKET/tickets/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportTicketsToCSV(string fileName = null)
        {
            // The service call never sees the query string; only ApplyQuery receives
            // Request.Query.
            var items = await service.GetTickets(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/AOL_TICKET/tickets/excel")]
        [HttpGet("/export/AOL_TICKET/tickets/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportTicketsToExcel(string fileName = null)
        {
            // This follows the same steps as the CSV action and differs only in the final ToExcel
            // call.
            var items = await service.GetTickets(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
    }
}
