/*
 * Creates a new ProjectValidation record from a dialog page that requires authorization.
 * Initialization allocates an empty ProjectValidation for the form to fill. Submitting passes it
 * to AOL_ProjectService.CreateProjectValidation and, on success, closes the dialog with that
 * object as the result. Any exception sets errorVisible instead and leaves the dialog open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Data;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-project-validation")]
    public partial class AddProjectValidation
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

       protected override async Task OnInitializedAsync()
        {
            // A fresh instance on each initialization, so the form starts with default values.
            projectValidation = new BriviTro.Models.AOL_Project.ProjectValidation();
        }
        protected bool errorVisible;
        protected BriviTro.Models.AOL_Project.ProjectValidation projectValidation;

        [Inject]
        protected SecurityService Security { get; set; }

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                        // If creation throws, the Close below is skipped and control jumps to the
                        // catch.
                        await this.AOL_ProjectService.CreateProjectValidation(projectValidation);
                DialogService.Close(projectValidation);
            }
            catch (Exception)
            {
                // The entered values stay in projectValidation, so the user can resubmit them.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a created record.
            DialogService.Close(null);
        }
    }
}
