/*
 * Code-behind for a routed, sign-in-only page that creates one audit trail record, and whose
 * buttons also close a Radzen dialog. Initialization makes an empty AuditTrail for the form to
 * fill. On submit, that same instance goes to the audit trail service's create call. If the call
 * succeeds, the dialog closes and returns the record. If it throws, only the error flag is set and
 * the dialog stays open. Cancel closes the dialog with no result.
 */
using BriviTro.Models.Audit_Trail;
using BriviTro;
using BriviTro.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize()]
    [Route("/add-audit-trail")]
    public partial class AddAuditTrail
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected Radzen.NotificationService NotificationService { get; set; }

        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        /// <summary>
        /// Set only when creation throws; nothing in this class clears it.
        /// </summary>
        protected bool errorVisible;
        protected AuditTrail auditTrail;

        protected override async Task OnInitializedAsync()
        {
            auditTrail = new BriviTro.Models.Audit_Trail.AuditTrail();
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                await Audit_TrailService.CreateAuditTrail(auditTrail);
                // Reached only if the create call did not throw, so a dialog result is always a
                // record that was passed to the service.
                DialogService.Close(auditTrail);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells whoever opened the dialog that nothing was created.
            DialogService.Close(null);
        }
    }
}
