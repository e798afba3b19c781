/*
 * Streams Azure AD user records as CSV or Excel downloads in the same way as the audit actions
 * exporter. Each action awaits the service for the users, runs them and the request's query string
 * through the inherited ApplyQuery, and passes the outcome with the optional file name to ToCSV or
 * ToExcel.
 */
using BriviTro.Data;
using BriviTro.Models;
using Microsoft.AspNetCore.Mvc;
using Radzen;
using Radzen.Blazor;


namespace BriviTro.Controllers
{
    public class ExportAOL_Azure_UserController : ExportController
    {
        private readonly AOL_Azure_UserContext context;
        private readonly AOL_Azure_UserService service;

        public ExportAOL_Azure_UserController(AOL_Azure_UserContext context, AOL_Azure_UserService service)
        {
            this.service = service;
            this.context = context;
        }

        /// <summary>
        /// Only the parenthesised route binds fileName; through the plain route it stays null.
        /// </summary>
        [HttpGet("/export/AOL_Azure_User/azureadusers/csv")]
        [HttpGet("/export/AOL_Azure_User/azureadusers/csv(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAzureAdUsersToCSV(string fileName = null)
        {
            var items = await service.GetAzureAdUsers(null);
            return ToCSV(ApplyQuery(items, Request.Query), fileName);
        }

        [HttpGet("/export/AOL_Azure_User/azureadusers/excel")]
        [HttpGet("/export/AOL_Azure_User/azureadusers/excel(fileName='{fileName}')")]
        public async Task<FileStreamResult> ExportAzureAdUsersToExcel(string fileName = null)
        {
            var items = await service.GetAzureAdUsers(null);
            return ToExcel(ApplyQuery(items, Request.Query), fileName);
        }
    }
}
