/*
 * Backs a dialog form that creates a deviation action. On initialization it builds a new action
 * record prefilled with the routed deviation number, the current local time as created and updated
 * dates, and an "Open" status. It then loads directory users of one department and keeps their
 * display names for a dropdown. Submitting saves the record through the deviation service and
 * closes the dialog with it, while a failed save only sets the error flag. Cancelling closes the
 * dialog with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-deviation-action")]
    public partial class AddDeviationAction : ComponentBase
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
        public AOL_DeviationService AOL_DeviationService { get; set; }

        /// <summary>
        /// Copied into the new action once at initialization, so later changes to this value do not
        /// reach the record.
        /// </summary>
        [Parameter]
        public string DeviationNumber { get; set; }

        /// <summary>
        /// Becomes true only when the save throws, and nothing here resets it.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.AOL_Deviation.DeviationAction deviationAction;
        List<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> azureUsersForDropdown;

        [Inject]
        public AOL_Azure_UserService AOL_Azure_UserService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            deviationAction = new BriviTro.Models.AOL_Deviation.DeviationAction();

            deviationAction.DeviationNumber = DeviationNumber;
            // Two separate DateTime.Now calls, so the dates can differ by a few ticks.
            deviationAction.CreatedDate = DateTime.Now;
            deviationAction.LastUpdatedDate = DateTime.Now;
            deviationAction.ActionStatus = "Open";

            // @0 binds to the first FilterParameters entry, and results come back sorted by
            // DisplayName.
            var azureUsersResult = await AOL_Azure_UserService.GetAzureAdUsers(new Radzen.Query()
            {
                Filter = @"i => i.Department == @0",
                FilterParameters = new object[] { "Engineering & Maintenance" },
                OrderBy = $"DisplayName"
            });
            azureUsersForDropdown = azureUsersResult.ToList();

            // Only display names are kept, and duplicate names are not merged.
            userList = azureUsersForDropdown
            .Select(x => new UserDropdownItem { Name = x.DisplayName })
            .ToList();
        }
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_DeviationService.CreateDeviationAction(deviationAction);
                // Reached only after the save succeeds, so a failed save leaves the dialog open
                // for another try.
                DialogService.Close(deviationAction);
            }
            catch (System.Exception)
            {
                // The exception itself is discarded, and only the flag records the failure.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a created action.
            DialogService.Close(null);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        public class UserDropdownItem
        {
            public string Name { get; set; }
        }
        /// <summary>
        /// Starts empty so the field is never null while users are still loading.
        /// </summary>
        private List<UserDropdownItem> userList = new List<UserDropdownItem>();

        List<string> level = new List<string> { "Major", "Minor" };

        List<string> dept = new List<string> { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Others" };

        List<string> related = new List<string> { "SOP", "Farmet", "Process", "BMR/MFR", "Specification", "STP", "Equipment/Instrument", "Validation", "Qualification", "CSV", "Software", "Utility", "Facility/Layout", "Vendor", "RDS", "Others" };

        List<string> status = new List<string> { "Rejected", "In Progress", "Hold", "Completed"};

        List<string> cate = new List<string> { "Permenent","Temporary"};

    }
}
