/*
 * Serves certificate records from LANRAVEX_CertificateService as CSV or Excel downloads. Both GET
 * actions await GetCertificates(null) and pass the list and the request's query string to the
 * inherited ApplyQuery with false as its third argument. They then hand that result and the
 * optional file name to ToCSV or ToExcel.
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
using BriviTro.Models.LANRAVEX_Certificate;
using BriviTro.Data;

namespace BriviTro.Controllers{
	public class ExportLANRAVEX_CertificateController : ExportController {
        private readonly AOL_CertificateContext context;
        private readonly LANRAVEX_CertificateService service;

        public ExportLANRAVEX_CertificateController(AOL_CertificateContext context, LANRAVEX_CertificateService service) : base() {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Requesting /export/LANRAVEX_Certificate/certificates/csv(fileName='certs') binds
        /// fileName to "certs". The shorter route keeps the default null.
        /// </summary>
        [HttpGet("/export/LANRAVEX_Certificate/certificates/csv")]
        [HttpGet("/export/LANRAVEX_Certificate/certificates/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportCertificatesToCSV(string fileName = null) {
            var items = await service.GetCertificates(null);
            return ToCSV(ApplyQuery(items, Request.Query, false), fileName);
        }

        [HttpGet("/export/LANRAVEX_Certificate/certificates/excel")]
        [HttpGet("/export/LANRAVEX_Certificate/certificates/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportCertificatesToExcel(string fileName = null) {
            // The fetch is the same as in the CSV action and only the final formatter differs, so
            // a change to what gets exported must be made in both actions.
            var items = await service.GetCertificates(null);
            return ToExcel(ApplyQuery(items, Request.Query, false), fileName);
        }
	}
}
