/*
 * Serves work log exports over HTTP GET. Each action loads work logs from the injected service,
 * passes them with the request's query string through the inherited ApplyQuery, and returns the
 * file built by ToCSV or ToExcel.
 */
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_WORK;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;


namespace BriviTro.Controllers
{
    public class ExportAOL_WORKController : ExportController
    {
        private readonly BriviTro.Data.AOL_WORKContext context;
        private readonly AOL_WORKService service;

        public ExportAOL_WORKController(BriviTro.Data.AOL_WORKContext context, AOL_WORKService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Either route reaches this action. Only the fileName='...' form binds a name; the plain
        /// route leaves fileName null.
        /// </summary>
        [HttpGet("/export/AOL_WORK/worklogs/csv")]
        [HttpGet("/export/AOL_WORK/worklogs/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportWorkLogsToCSV(string fileName = null)
        {
            // Request.Query is not passed to the service; it reaches the data only through
            // ApplyQuery on the next line.
            var items = await service.GetWorkLogs(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/AOL_WORK/worklogs/excel")]
        [HttpGet("/export/AOL_WORK/worklogs/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportWorkLogsToExcel(string fileName = null)
        {
            // This mirrors the CSV action step for step and differs only in handing the result to
            // ToExcel.
            var items = await service.GetWorkLogs(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
    }
}
