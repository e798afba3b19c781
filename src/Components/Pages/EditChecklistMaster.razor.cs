/*
 * Edits one checklist master record inside a Radzen dialog. On initialization the record for
 * ChecklistId is loaded through the injected service, and its ModifiedDate is set to the current
 * local time. FormSubmit writes the edited object back under the same id and closes the dialog
 * with the record as its result. Cancel closes it with null. The string lists hold fixed option
 * values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-checklist-master")]
    public partial class EditChecklistMaster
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



        /// <summary>
        /// Used twice: once to load the record and again as the key for the update, so both calls
        /// refer to the same record.
        /// </summary>
        [Parameter]
        public int ChecklistId { get; set; }
        /// <summary>
        /// Set only when a submit fails and never cleared in this class.
        /// </summary>
        protected bool errorVisible;
        protected ChecklistMaster checklistMaster;

        protected override async Task OnInitializedAsync()
        {
            // The timestamp is set on the in-memory object, so it is saved only if the form is
            // later submitted.
            checklistMaster = await AOL_MASTER_CHECKLISTService.GetChecklistMasterByChecklistId(ChecklistId);
            // Automatically update self date
            checklistMaster.ModifiedDate = DateTime.Now;
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// The dialog is closed only after the update finishes. If the update throws, the dialog
        /// stays open, the error flag is raised and the exception is discarded.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_MASTER_CHECKLISTService.UpdateChecklistMaster(ChecklistId, checklistMaster);
                DialogService.Close(checklistMaster);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        List<string> pmCalibrationTypes = new List<string>
        {
            "Inhouse",
            "External",
            "Inhouse / External"

        };
        List<string> type = new List<string>
        {
            "PM",
            "Calibration"

        };
        List<string> active = new List<string>
        {
            "Active",
            "In-Active",
            "Discard"

        };
        List<string> dept = new List<string>
        {
            "Civil",
            "Mechanical",
            "Electrical",
            "Instrumentation",
            "HVAC",
            "Lab Furniture",
            "Utility",
            "Safety",
            "Plumbing",
            "Others"
        };

        List<string> priorities = new List<string>
            {
                "Safety Critical",
                "Critical",
                "Non Critical"

            };
        /// <summary>
        /// These are plain labels; nothing here parses them into durations.
        /// </summary>
        List<string> freq = new List<string>
        {
            "7 Days",
            "15 Days",
            "1 Month",
            "2 Months",
            "3 Months",
            "6 Months",
            "1 Year"
        };
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the caller tell a cancel apart from a save, which returns the
            // record.
            DialogService.Close(null);
        }
    }
}
