/*
 * Serves equipment master records as CSV or Excel downloads over HTTP GET. Both actions await the
 * full set from the injected LANRAVEX_EQUIPMENT_MASTERService and run it, with the request's query
 * string, through the inherited ApplyQuery. They then write it with ToCSV or ToExcel.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_EQUIPMENT_MASTERController : ExportController
    {
        private readonly BriviTro.Data.AOL_EQUIPMENT_MASTERContext context;
        private readonly LANRAVEX_EQUIPMENT_MASTERService service;

        public ExportAOL_EQUIPMENT_MASTERController(BriviTro.Data.AOL_EQUIPMENT_MASTERContext context, LANRAVEX_EQUIPMENT_MASTERService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// fileName is optional. The plain route leaves it null, and the parenthesised form binds
        /// the quoted text, e.g. csv(fileName='pumps') gives "pumps".
        /// </summary>
        [HttpGet("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/csv")]
        [HttpGet("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportEquipmentMastersToCSV(string fileName = null)
        {
            var items = await service.GetEquipmentMasters();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/excel")]
        [HttpGet("/export/AOL_EQUIPMENT_MASTER/equipmentmasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportEquipmentMastersToExcel(string fileName = null)
        {
            var items = await service.GetEquipmentMasters();

            // The query string is applied to the result after the service call, not passed into
            // it.
            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
