/*
 * Serves audit trail exports over HTTP GET. Each action loads audit trails from the injected
 * service, passes them with the request's query string through the inherited ApplyQuery, and
 * returns the file built by ToCSV or ToExcel.
 */
using BriviTro.Data;
using BriviTro.Models.Audit_Trail;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;


namespace BriviTro.Controllers
{
    public class ExportAudit_TrailController : ExportController
    {
        private readonly Data.Audit_TrailContext context;
        private readonly Audit_TrailService service;

        public ExportAudit_TrailController(Data.Audit_TrailContext context, Audit_TrailService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Both route templates bind here. The second supplies fileName from the URL; the first
        /// leaves it null for ToCSV to receive as-is.
        /// </summary>
        [HttpGet("/export/Audit_Trail/audittrails/csv")]
        [HttpGet("/export/Audit_Trail/audittrails/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAuditTrailsToCSV(string fileName = null)
        {
            // The service receives only null, never the query string; Request.Query is applied
            // afterwards by ApplyQuery.
            var items = await service.GetAuditTrails(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/Audit_Trail/audittrails/excel")]
        [HttpGet("/export/Audit_Trail/audittrails/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAuditTrailsToExcel(string fileName = null)
        {
            // This uses the same fetch and ApplyQuery steps as the CSV action and ends in ToExcel
            // instead of ToCSV.
            var items = await service.GetAuditTrails(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
    }
}
