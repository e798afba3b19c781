/*
 * Turns six kinds of checklist and monitoring records from LANRAVEX_ChecklistService into
 * downloadable CSV or Excel files. Each of the twelve actions is a GET on an absolute
 * /export/LANRAVEX_Checklist/... route and awaits the matching service getter with a null
 * argument. It runs the returned items through the inherited ApplyQuery using the request's query
 * string and returns whatever ToCSV or ToExcel builds from them. The actions are independent of
 * one another, and each record set has exactly one CSV and one Excel action, each reachable with
 * or without a fileName segment.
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
using BriviTro.Models.LANRAVEX_Checklist;
using BriviTro.Data;

namespace BriviTro.Controllers{
	public class ExportLANRAVEX_ChecklistController : ExportController {
        private readonly LANRAVEX_ChecklistContext context;
        private readonly LANRAVEX_ChecklistService service;

        /// <summary>
        /// Receives the context and the service from the ASP.NET Core container. Every export below
        /// goes through service.
        /// </summary>
        public ExportLANRAVEX_ChecklistController(LANRAVEX_ChecklistContext context, LANRAVEX_ChecklistService service) : base() {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// This is the route pair for the detector checklist CSV. The plain path leaves fileName
        /// null, while .../csv(fileName='detectors') binds "detectors".
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistdetectors/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistdetectors/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDailyChecklistDetectorsToCSV(string fileName = null) {
            // The query string is not passed to the getter. It reaches only ApplyQuery, which
            // receives the items after the await completes.
            var items = await service.GetDailyChecklistDetectors(null);
            // false is passed unchanged as ApplyQuery's third argument in every action here, and
            // fileName flows straight through to the formatter.
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistdetectors/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistdetectors/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDailyChecklistDetectorsToExcel(string fileName = null) {
            var items = await service.GetDailyChecklistDetectors(null);
            // This Excel action mirrors the CSV action above, with the same fetch and the same
            // ApplyQuery call, and differs only in calling ToExcel.
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// The route segment is the lower-cased collection name, while the method name and service
        /// getter keep the mixed-case form.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistrefrigeratorfreezerincubators/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistrefrigeratorfreezerincubators/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDailyChecklistRefrigeratorFreezerIncubatorsToCSV(string fileName = null) {
            var items = await service.GetDailyChecklistRefrigeratorFreezerIncubators(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistrefrigeratorfreezerincubators/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/dailychecklistrefrigeratorfreezerincubators/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDailyChecklistRefrigeratorFreezerIncubatorsToExcel(string fileName = null) {
            var items = await service.GetDailyChecklistRefrigeratorFreezerIncubators(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// These are the diesel tank monitoring exports. As with the others, a request without the
        /// fileName segment means the formatter receives null.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/dieseltankmonitorings/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/dieseltankmonitorings/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDieselTankMonitoringsToCSV(string fileName = null) {
            var items = await service.GetDieselTankMonitorings(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/dieseltankmonitorings/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/dieseltankmonitorings/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportDieselTankMonitoringsToExcel(string fileName = null) {
            var items = await service.GetDieselTankMonitorings(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// These are the feeder checklist routes. Because they start with a slash, they are matched
        /// exactly as written, with no prefix added.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/feederdailychecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/feederdailychecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFeederDailyChecklistsToCSV(string fileName = null) {
            var items = await service.GetFeederDailyChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/feederdailychecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/feederdailychecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportFeederDailyChecklistsToExcel(string fileName = null) {
            var items = await service.GetFeederDailyChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// Room monitoring logs in CSV form. A request such as
        /// /export/LANRAVEX_Checklist/roommonitoringlogs/csv?x=1 fetches the logs, then passes the
        /// query collection containing x to ApplyQuery.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/roommonitoringlogs/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/roommonitoringlogs/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportRoomMonitoringLogsToCSV(string fileName = null) {
            var items = await service.GetRoomMonitoringLogs(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/roommonitoringlogs/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/roommonitoringlogs/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportRoomMonitoringLogsToExcel(string fileName = null) {
            var items = await service.GetRoomMonitoringLogs(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        /// <summary>
        /// Static switch checklists follow the same shape as the five record sets above. Adding a
        /// record set means adding both a CSV and an Excel action built this way.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Checklist/staticswitchchecklists/csv")]
        [HttpGet("/export/LANRAVEX_Checklist/staticswitchchecklists/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportStaticSwitchChecklistsToCSV(string fileName = null) {
            var items = await service.GetStaticSwitchChecklists(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Checklist/staticswitchchecklists/excel")]
        [HttpGet("/export/LANRAVEX_Checklist/staticswitchchecklists/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportStaticSwitchChecklistsToExcel(string fileName = null) {
            // The fetch and ApplyQuery call are the same as in the CSV action; only the output
            // format changes.
            var items = await service.GetStaticSwitchChecklists(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
	}
}
