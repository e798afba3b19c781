/*
 * Serves change-control actions and change-control masters as downloadable CSV or Excel files over
 * HTTP GET. Each action awaits a list from the injected AOLCCFService and passes it, with the
 * current request's query string and false, to the inherited ApplyQuery. The action then hands
 * that result and the optional file name to the inherited ToCSV or ToExcel and returns the
 * FileStreamResult it builds.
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
using BriviTro.Models.AOLCCF;
using BriviTro.Data;

namespace BriviTro.Controllers{
	public class ExportAOLCCFController : ExportController {
        private readonly AOLCCFContext context;
        private readonly AOLCCFService service;

        /// <summary>
        /// Both dependencies are supplied by the ASP.NET Core container when a request is routed
        /// here. The base constructor takes no arguments.
        /// </summary>
        public ExportAOLCCFController(AOLCCFContext context, AOLCCFService service) : base() {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Both templates begin with a slash, so they are matched exactly as written and ignore any
        /// controller-level route prefix. The second template binds the quoted segment to fileName,
        /// so .../csv(fileName='actions') gives "actions", while the first leaves it null.
        /// </summary>
        [HttpGet("/export/AOLCCF/changecontrolactions/csv")]
        [HttpGet("/export/AOLCCF/changecontrolactions/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChangeControlActionsToCSV(string fileName = null) {
            // The query string is never given to the service call. It reaches only ApplyQuery,
            // which works on the items already awaited here.
            var items = await service.GetChangeControlActions(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/AOLCCF/changecontrolactions/excel")]
        [HttpGet("/export/AOLCCF/changecontrolactions/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChangeControlActionsToExcel(string fileName = null) {
            var items = await service.GetChangeControlActions(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/AOLCCF/changecontrolmasters/csv")]
        [HttpGet("/export/AOLCCF/changecontrolmasters/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChangeControlMastersToCSV(string fileName = null) {
            var items = await service.GetChangeControlMasters(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/AOLCCF/changecontrolmasters/excel")]
        [HttpGet("/export/AOLCCF/changecontrolmasters/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportChangeControlMastersToExcel(string fileName = null) {
            var items = await service.GetChangeControlMasters(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
	}
}
