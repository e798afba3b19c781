/*
 * Edits one audit-trail record as a page that requires an authorized user. On initialization it
 * loads the record for Id from Audit_TrailService into auditTrail. Submitting writes auditTrail
 * back under the same Id and closes the dialog with the edited record, while cancelling closes it
 * with null.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BriviTro;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriviTro.Models.Audit_Trail;
using System.Security.Claims;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Microsoft.AspNetCore.Components.Route("/edit-audit-trail")]
    public partial class EditAuditTrail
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
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        [Parameter]
        public long Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // auditTrail stays null until this await completes.
            auditTrail = await Audit_TrailService.GetAuditTrailById(Id);
        }

        /// <summary>
        /// Set when the update throws; nothing here resets it to false.
        /// </summary>
        protected bool errorVisible;
        protected AuditTrail auditTrail;

        [Inject]
        protected SecurityService Security { get; set; }


        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await Audit_TrailService.UpdateAuditTrail(Id, auditTrail);
                // Only reached if the update succeeds, so a failed save leaves the dialog open.
                DialogService.Close(auditTrail);
            }
            catch (Exception)
            {
                // Every exception type is caught and shows up only through this flag.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel from a saved record.
            DialogService.Close(null);
        }
    }
}
