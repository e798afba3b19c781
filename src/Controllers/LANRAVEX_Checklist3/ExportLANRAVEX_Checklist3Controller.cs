/*
 * Serves the utility daily checklists from LANRAVEX_Checklist3Service as CSV or Excel downloads.
 * Both GET actions await GetUtilityDailyChecklists(null), filter the result through the inherited
 * ApplyQuery with the request's query string and false, and return the file built by ToCSV or
 * ToExcel.
 */
using System;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using BriviTro.Models.LANRAVEX_Checklist3;
using BriviTro.Data;

namespace BriviTro.Controllers{
	public class ExportLANRAVEX_Checklist3Controller : ExportController {
        private readonly LANRAVEX_Checklist3Context context;
        private readonly LANRAVEX_Checklist3Service service;

        public ExportLANRAVEX_Checklist3Controller(LANRAVEX_Checklist3Context context, LANRAVEX_Checklist3Service service) : base() {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Requesting /export/LANRAVEX_Checklist3/utilitydailychecklists/csv(fileName='utility')
        /// sets fileName to "utility". The plain route leaves it null for the formatter to handle.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist3/utilitydailychecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist3/utilitydailychecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportUtilityDailyChecklistsToCSV(string fileName = null) {
            var items = await service.GetUtilityDailyChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist3/utilitydailychecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist3/utilitydailychecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportUtilityDailyChecklistsToExcel(string fileName = null) {
            // The fetch is the same as in the CSV action, so any change to the data source must be
            // made in both actions.
            var items = await service.GetUtilityDailyChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
	}
}
