/*
 * Backs a dialog form for adding a checklist item. On initialization it creates an empty item,
 * loads checklist masters for the dropdown, and stamps the creation date and user. Submit saves
 * the item through the checklist service and closes the dialog with it, while cancel closes with
 * null, so the opener can tell the two apart.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    public partial class AddChecklistItemMaster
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
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        // Error UI
        protected bool errorVisible;

        // Checklist masters for dropdown
        protected IEnumerable<ChecklistMaster> checklistMastersForChecklistId;

        protected ChecklistItemMaster checklistItemMaster;

        protected override async Task OnInitializedAsync()
        {
            checklistItemMaster = new ChecklistItemMaster();

            // Load checklist masters for dropdown (checklist number)
            checklistMastersForChecklistId = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(null);

            // Set CreatedDate to current date when form initializes
            checklistItemMaster.CreatedDate = DateTime.Now;
            // Injected properties are set before OnInitializedAsync runs, so Security is usable
            // here; with no user, CreatedBy stays null.
            checklistItemMaster.CreatedBy = Security.User?.Name;
        }

        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await AOL_MASTER_CHECKLISTService.CreateChecklistItemMaster(checklistItemMaster);
                // This runs only if the create call did not throw, so on failure the dialog stays
                // open.
                DialogService.Close(checklistItemMaster);
            }
            catch (Exception)
            {
                // The exception is swallowed, and this flag is the only trace of it.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // A null result marks a cancel, unlike submit, which returns the item.
            DialogService.Close(null);
        }
    }
}
