/*
 * Creates a new ChecklistMasterEquipment record from a Radzen dialog. Initialization prepares an
 * empty record and loads ChecklistMaster rows. Submitting saves the record through the service and
 * closes the dialog with it. Cancelling closes the dialog with null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-checklist-master-equipment")]
    public partial class AddChecklistMasterEquipment
    {
        /// <summary>
        /// Set only when saving fails. Nothing here resets it, so it stays true through later
        /// submits.
        /// </summary>
        protected bool errorVisible;
        protected ChecklistMasterEquipment checklistMasterEquipment;

        /// <summary>
        /// Filled once during initialization. It is null until that await completes.
        /// </summary>
        protected IEnumerable<ChecklistMaster> checklistMastersForChecklistId;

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

        protected override async Task OnInitializedAsync()
        {
            // The new record must exist before the first render so the form has an object to bind
            // to.
            checklistMasterEquipment = new ChecklistMasterEquipment();
            // Passes null as the only argument to the service's lookup.
            checklistMastersForChecklistId = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(null);
        }
        
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_MASTER_CHECKLISTService.CreateChecklistMasterEquipment(checklistMasterEquipment);
                // Closing only after a successful create hands the saved record back to the caller
                // that opened the dialog.
                DialogService.Close(checklistMasterEquipment);
            }
            catch (System.Exception)
            {
                // Any exception is swallowed here, so the dialog stays open for another attempt.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a saved record.
            DialogService.Close(null);
        }
    }
}
