/*
 * Loads a project approval by its Id when the component initializes, then either saves the edits
 * through the project service and closes the dialog with the updated record, or closes it with no
 * result on cancel. A failed save leaves the dialog open and sets an error flag.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-project-approval")]

    public partial class EditProjectApproval
    {
        [Inject] protected IJSRuntime JSRuntime { get; set; }

        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected TooltipService TooltipService { get; set; }

        [Inject] protected ContextMenuService ContextMenuService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject] public AOL_ProjectService AOL_ProjectService { get; set; }
        [Parameter] public int Id { get; set; }

        /// <summary>
        /// Set only when the update throws and never cleared here, so it stays true on later
        /// attempts.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.AOL_Project.ProjectApproval projectApproval;

        protected override async Task OnInitializedAsync()
        {
            projectApproval = await AOL_ProjectService.GetProjectApprovalById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ProjectService.UpdateProjectApproval(Id, projectApproval);
                // Reached only if the update did not throw; the edited entity becomes the dialog
                // result.
                DialogService.Close(projectApproval);
            }
            catch (Exception)
            {
                // Any exception is swallowed, so the dialog stays open for another try.
                errorVisible = true;
            }
        }        
        /// <summary>
        /// A null result lets the caller tell cancel apart from a saved record.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args) => DialogService.Close(null);
    }
}
