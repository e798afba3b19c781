/*
 * Exports two inventory data sets, inventory usages and item code masters, each as CSV or Excel
 * over HTTP GET. Every action follows the same order: await the collection from
 * AOL_InventoryService, apply the request's query string with the inherited ApplyQuery, then write
 * the result with ToCSV or ToExcel. The optional fileName comes only from the parenthesised route
 * form.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_InventoryController : ExportController
    {
        private readonly BriviTro.Data.AOL_InventoryContext context;
        private readonly AOL_InventoryService service;

        public ExportAOL_InventoryController(BriviTro.Data.AOL_InventoryContext context, AOL_InventoryService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Matches both .../inventoryusages/csv, where fileName stays null, and
        /// .../inventoryusages/csv(fileName='stock'), where fileName becomes "stock".
        /// </summary>
        [HttpGet("/export/AOL_Inventory/inventoryusages/csv")]
        [HttpGet("/export/AOL_Inventory/inventoryusages/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportInventoryUsagesToCSV(string fileName = null)
        {
            var items = await service.GetInventoryUsages();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Inventory/inventoryusages/excel")]
        [HttpGet("/export/AOL_Inventory/inventoryusages/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportInventoryUsagesToExcel(string fileName = null)
        {
            var items = await service.GetInventoryUsages();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }

        /// <summary>
        /// Item code masters use their own route segment and service call, but the same fetch,
        /// query and write sequence as inventory usages.
        /// </summary>
        [HttpGet("/export/AOL_Inventory/itemcodemasters/csv")]
        [HttpGet("/export/AOL_Inventory/itemcodemasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportItemCodeMastersToCSV(string fileName = null)
        {
            var items = await service.GetItemCodeMasters();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Inventory/itemcodemasters/excel")]
        [HttpGet("/export/AOL_Inventory/itemcodemasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportItemCodeMastersToExcel(string fileName = null)
        {
            // The result is awaited before ApplyQuery runs, so the query string acts on what the
            // service returned.
            var items = await service.GetItemCodeMasters();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
