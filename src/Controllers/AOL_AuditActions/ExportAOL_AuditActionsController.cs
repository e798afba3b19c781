/*
 * Serves audit action records as CSV or Excel downloads. Each endpoint awaits the service for the
 * records and passes them, with the request's query string, through the inherited ApplyQuery. It
 * then hands the result and the optional file name to the inherited ToCSV or ToExcel.
 */
using BriviTro.Data;
using BriviTro.Models;
using Microsoft.AspNetCore.Mvc;
using Radzen;
using Radzen.Blazor;


namespace BriviTro.Controllers
{
    public class ExportAOL_AuditActionsController : ExportController
    {
        private readonly AOL_AuditActionsContext context;
        private readonly AOL_AuditActionsService service;

        public ExportAOL_AuditActionsController(AOL_AuditActionsContext context, AOL_AuditActionsService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Both routes reach this action, but only the second, parenthesised form binds fileName;
        /// the plain route leaves it null, and null is passed on to ToCSV unchanged.
        /// </summary>
        [HttpGet("/export/AOL_AuditActions/auditactions/csv")]
        [HttpGet("/export/AOL_AuditActions/auditactions/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAuditActionsToCSV(string fileName = null)
        {
            var items = await service.GetAuditActions(null);
            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_AuditActions/auditactions/excel")]
        [HttpGet("/export/AOL_AuditActions/auditactions/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAuditActionsToExcel(string fileName = null)
        {
            var items = await service.GetAuditActions(null);
            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
