/*
 * Loads one checklist-equipment record by the ChecklistEquipmentId parameter, along with every
 * checklist master, and saves edits back through the checklist service. A successful save closes
 * the dialog with the edited record as its result, and cancelling closes it with null. A failed
 * save keeps the dialog open and raises an error flag.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    [Authorize]
    public partial class EditChecklistMasterEquipment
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

        [Parameter]
        public int ChecklistEquipmentId { get; set; }

        /// <summary>
        /// Set only when a save throws, and nothing here clears it, so it stays true through later
        /// attempts.
        /// </summary>
        protected bool errorVisible;
        protected ChecklistMasterEquipment checklistMasterEquipment;

        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster> checklistMastersForChecklistId;

        protected override async Task OnInitializedAsync()
        {
            checklistMasterEquipment = await AOL_MASTER_CHECKLISTService.GetChecklistMasterEquipmentByChecklistEquipmentId(ChecklistEquipmentId);

            checklistMastersForChecklistId = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                // The component parameter, not a field on the edited object, picks which record is
                // updated.
                await AOL_MASTER_CHECKLISTService.UpdateChecklistMasterEquipment(ChecklistEquipmentId, checklistMasterEquipment);
                // The opener receives the edited object as the dialog result.
                DialogService.Close(checklistMasterEquipment);
            }
            catch (System.Exception)
            {
                // Any exception is swallowed, and the dialog stays open so the user can retry or
                // cancel.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel from a save.
            DialogService.Close(null);
        }
    }
}
