/*
 * Backs a dialog for editing one Azure AD user record. On initialization it loads the record for
 * the given Id from the user service. Submitting sends that same object back to the service for
 * update and closes the dialog with it. Cancelling closes the dialog with null.
 */
using BriviTro.Models.LANRAVEX_Azure_User;
using BriviTro.Data;
using BriviTro.Services;
using ClosedXML;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    public partial class EditAzureAdUser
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
        public AOL_Azure_UserService AOL_Azure_UserService { get; set; }
        /// <summary>
        /// Used both to load the record and to target the update, so both calls refer to the same
        /// user.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        protected bool errorVisible;
        /// <summary>
        /// Stays null until OnInitializedAsync finishes loading.
        /// </summary>
        protected AzureAdUser azureAdUser;


        protected override async Task OnInitializedAsync()
        {
            azureAdUser = await AOL_Azure_UserService.GetAzureAdUserById(Id);
        }
        
        [Inject]
        protected SecurityService Security { get; set; }
    
        /// <summary>
        /// Any exception from the update keeps the dialog open and sets errorVisible instead of
        /// closing.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                
                  await AOL_Azure_UserService.UpdateAzureAdUser(Id, azureAdUser);
               
                DialogService.Close(azureAdUser);
            }
            catch (Exception ex)
            {
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel apart from a saved user.
            DialogService.Close(null);
        }
    }
}
