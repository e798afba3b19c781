/*
 * Blazor page component, open only to authorized users, that edits one ProjectValidation record.
 * On initialization it loads the record for Id through AOL_ProjectService and holds it in
 * projectValidation for the form. Submitting saves it back and closes the dialog, returning the
 * edited record. A failed save keeps the dialog open and raises errorVisible. Cancelling closes
 * the dialog with null.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Http.Metadata;
using static Microsoft.AspNetCore.Http.StatusCodes;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_Project;
using BriviTro.Models;

namespace BriviTro.Components.Pages
{ 
    [Authorize]
    [Route("/edit-project-validation")]
    public partial class EditProjectValidation : ComponentBase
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
        public AOL_ProjectService AOL_ProjectService { get; set; }

        /// <summary>
        /// Id does not appear in the route template, so it gets a value only when a caller passes
        /// it as a component parameter; left unset it is 0.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // projectValidation stays null until this await completes, so any render before then
            // sees no record.
            projectValidation = await AOL_ProjectService.GetProjectValidationById(Id);
        }
        /// <summary>
        /// Set only when a save throws; nothing in this class resets it to false.
        /// </summary>
        protected bool errorVisible;
        protected ProjectValidation projectValidation;

        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                // The dialog closes only after the update returns, so a failed save never hands a
                // result back to the opener.
                await AOL_ProjectService.UpdateProjectValidation(Id, projectValidation);
                DialogService.Close(projectValidation);
            }
            catch (Exception)
            {
                // The exception is swallowed and the dialog stays open with the user's edits
                // intact.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel apart from a save, which returns the
            // record.
            DialogService.Close(null);
        }
    }
}
