/*
 * Exposes seven facility checklist and log collections from LANRAVEX_Checklist2Service as CSV and
 * Excel downloads. Each action is a GET on an absolute /export/LANRAVEX_Checklist2/... route that
 * awaits the matching service getter with null. It passes the items and the request's query string
 * to the inherited ApplyQuery with false and returns the FileStreamResult built by ToCSV or
 * ToExcel. Each collection has a plain route and one that carries fileName='...' in the path.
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
using BriviTro.Models.LANRAVEX_Checklist2;
using BriviTro.Data;

namespace BriviTro.Controllers{
	public class ExportLANRAVEX_Checklist2Controller : ExportController {
        private readonly AOL_Checklist2Context context;
        private readonly LANRAVEX_Checklist2Service service;

        /// <summary>
        /// Both dependencies come from the ASP.NET Core container, and the base controller takes no
        /// constructor arguments.
        /// </summary>
        public ExportLANRAVEX_Checklist2Controller(AOL_Checklist2Context context, LANRAVEX_Checklist2Service service) : base() {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// These are the air compressor checklist routes. A call to
        /// .../aircompressorchecklists/csv(fileName='compressors') binds fileName to "compressors",
        /// while the plain route leaves it null.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/aircompressorchecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/aircompressorchecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAirCompressorChecklistsToCSV(string fileName = null) {
            // The service call completes before ApplyQuery applies anything from the query string.
            var items = await service.GetAirCompressorChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/aircompressorchecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/aircompressorchecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAirCompressorChecklistsToExcel(string fileName = null) {
            var items = await service.GetAirCompressorChecklists(null);
            // This action runs the same pipeline as the CSV action, with ToExcel as the final
            // step.
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// These are the exports for the collection routed as dgdailychecklists. The route text is
        /// matched exactly as written.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/dgdailychecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/dgdailychecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDgDailyChecklistsToCSV(string fileName = null) {
            // The getter always receives null, and the query string is not forwarded to it.
            // Narrowing by query happens only inside ApplyQuery.
            var items = await service.GetDgDailyChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/dgdailychecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/dgdailychecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDgDailyChecklistsToExcel(string fileName = null) {
            var items = await service.GetDgDailyChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// This action sets no content type or download name itself, so both come from whatever
        /// ToCSV or ToExcel puts into the FileStreamResult.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/firealarmsystemchecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/firealarmsystemchecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireAlarmSystemChecklistsToCSV(string fileName = null) {
            var items = await service.GetFireAlarmSystemChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/firealarmsystemchecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/firealarmsystemchecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireAlarmSystemChecklistsToExcel(string fileName = null) {
            var items = await service.GetFireAlarmSystemChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// These are the critical log exports for the fire hydrant pump. The action has no special
        /// case for an empty service result, which flows through ApplyQuery and the formatter like
        /// any other.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantpumpcriticallogs/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantpumpcriticallogs/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireHydrantPumpCriticalLogsToCSV(string fileName = null) {
            var items = await service.GetFireHydrantPumpCriticalLogs(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantpumpcriticallogs/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantpumpcriticallogs/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireHydrantPumpCriticalLogsToExcel(string fileName = null) {
            var items = await service.GetFireHydrantPumpCriticalLogs(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// The fire hydrant system checklists have their own getter and route segment, separate
        /// from the pump critical logs above.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantsystemchecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantsystemchecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireHydrantSystemChecklistsToCSV(string fileName = null) {
            var items = await service.GetFireHydrantSystemChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantsystemchecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/firehydrantsystemchecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFireHydrantSystemChecklistsToExcel(string fileName = null) {
            var items = await service.GetFireHydrantSystemChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/ln2tankdailychecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/ln2tankdailychecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportLn2TankDailyChecklistsToCSV(string fileName = null) {
            var items = await service.GetLn2TankDailyChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// For example, GET
        /// /export/LANRAVEX_Checklist2/ln2tankdailychecklists/excel(fileName='tanks') reaches this
        /// action with fileName "tanks".
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/ln2tankdailychecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/ln2tankdailychecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportLn2TankDailyChecklistsToExcel(string fileName = null) {
            var items = await service.GetLn2TankDailyChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// UPS daily checklist exports are the last record set here. A new collection would follow
        /// the same two-action pattern.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist2/upsdailychecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist2/upsdailychecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportUpsDailyChecklistsToCSV(string fileName = null) {
            var items = await service.GetUpsDailyChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist2/upsdailychecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist2/upsdailychecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportUpsDailyChecklistsToExcel(string fileName = null) {
            // ApplyQuery receives the same kind of arguments as in the CSV action; only the call
            // to ToExcel differs.
            var items = await service.GetUpsDailyChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
	}
}
