/*
 * Code-behind for a page that creates a change control record. OnInitializedAsync builds a new
 * ChangeControlMaster with defaults and loads one department's users into a list of display names.
 * FormSubmit later numbers and saves that same instance, so any edits made to it in between are
 * what gets stored. It then notifies and navigates home. Cancel leaves without saving.
 */
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Azure_User;
using BriviTro.Models.AOLCCF;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]
    public partial class AddChangeControlMaster
    {
        /// <summary>
        /// Full user records from the department query; userList keeps only their display names.
        /// </summary>
        private List<AzureAdUser> azureUsersForDropdown;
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
        public AOLCCFService AOLCCFService { get; set; }
        [Inject]
        public AOL_Azure_UserService LANRAVEX_Azure_UserService { get; set; }

        protected bool errorVisible;
        protected ChangeControlMaster changeControlMaster;
        /// <summary>
        /// Starts as an empty list so it is non-null until OnInitializedAsync finishes awaiting the
        /// user query.
        /// </summary>
        private List<UserDropdownItem> userList = new List<UserDropdownItem>();
        private List<string> level = new List<string> { "Major", "Minor" };
        private List<string> dept = new List<string> { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Others" };
        private List<string> related = new List<string> { "SOP", "Farmet", "Process", "BMR/MFR", "Specification", "STP", "Equipment/Instrument", "Validation", "Qualification", "CSV", "Software", "Utility", "Facility/Layout", "Vendor", "RDS", "Others" };
        private List<string> status = new List<string> { "Rejected", "In Progress", "Hold", "Completed" };
        private List<string> cate = new List<string> { "Permenent", "Temporary" };
        public class UserDropdownItem
        {
            public string Name { get; set; }
        }

        protected override async Task OnInitializedAsync()
        {
            // Defaults are set before the await, so the record already exists while the user query
            // is still running.
            changeControlMaster = new ChangeControlMaster();
            changeControlMaster.WorkflowStatus = "Open";
            changeControlMaster.Site = "Bengaluru";
            // The initiator is the signed-in user's name, or null when there is no user.
            changeControlMaster.InitiatorName = Security.User?.Name;
            changeControlMaster.InitiatorSignDate = DateTime.Now;
            changeControlMaster.CreatedDate = DateTime.Now;
            // Only users whose Department equals the single parameter @0 are returned, sorted by
            // DisplayName.
            var users = await LANRAVEX_Azure_UserService.GetAzureAdUsers(new Query
            {
                Filter = $@"i => i.Department == @0",
                FilterParameters = new object[] { "Engineering & Maintenance" },
                OrderBy = "DisplayName"
            });
            azureUsersForDropdown = users.ToList();

            // Order follows the query, so the names stay sorted by DisplayName.
            userList = azureUsersForDropdown.Select(x => new UserDropdownItem
            {
                Name = x.DisplayName
            }).ToList();
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {

                // The number is fetched on every submit, so a retry after a failed save requests a
                // fresh one.
                changeControlMaster.CcfNumber = await AOLCCFService.GenerateNextCcfNumberAsync();

                await AOLCCFService.CreateChangeControlMaster(changeControlMaster);

                NotificationService.Notify(NotificationSeverity.Success, "CCF Created");

                // Navigation happens only after the create call returns without throwing.
                NavigationManager.NavigateTo("/cc-f-home");
            }
            catch (Exception ex)
            {
                // A failure keeps the user on the page with the exception message, so they can
                // submit again.
                NotificationService.Notify(NotificationSeverity.Error, "Error", ex.Message);
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Cancel navigates away without saving changeControlMaster.
            NavigationManager.NavigateTo("/cc-f-home");
        }
    }
}
