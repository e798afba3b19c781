/*
 * Offers equipment history cards as CSV or Excel downloads. Each action awaits the collection from
 * AOL_HistoryCardService and filters or shapes it via the inherited ApplyQuery using
 * Request.Query. It then streams the result through ToCSV or ToExcel under the optional file name.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using BriviTro.Data;

namespace BriviTro.Controllers
{
    public class ExportAOL_HistoryCardController : ExportController
    {
        private readonly BriviTro.Data.AOL_HistoryCardContext context;
        private readonly AOL_HistoryCardService service;

        public ExportAOL_HistoryCardController(BriviTro.Data.AOL_HistoryCardContext context, AOL_HistoryCardService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// The second route binds fileName from the quoted text inside the parentheses. The first
        /// route leaves it null.
        /// </summary>
        [HttpGet("/export/AOL_HistoryCard/equipmenthistorycards/csv")]
        [HttpGet("/export/AOL_HistoryCard/equipmenthistorycards/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportEquipmentHistoryCardsToCSV(string fileName = null)
        {
            var items = await service.GetEquipmentHistoryCards();

            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_HistoryCard/equipmenthistorycards/excel")]
        [HttpGet("/export/AOL_HistoryCard/equipmenthistorycards/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportEquipmentHistoryCardsToExcel(string fileName = null)
        {
            // The data is fetched anew on every request; this controller holds no cached copy.
            var items = await service.GetEquipmentHistoryCards();

            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
