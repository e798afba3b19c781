/*
 * Backs a form page that creates a new deviation record. On initialization it builds a record
 * prefilled with creation and sign dates, a site, an "Open" workflow status and the current user's
 * name as initiator. It also loads a dropdown of directory users from one department, sorted by
 * display name. On submit it assigns the next deviation number, saves the record, notifies the
 * user and goes to the deviation home page. A failure sets an error flag and shows an error
 * notification instead.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.EntityFrameworkCore;
using BriviTro.Models.AOL_Deviation;
using BriviTro.Models.LANRAVEX_Azure_User;
using System.Linq;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages
{
    [Authorize]


    public partial class AddDeviationMasterTable
    {
        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] public AOL_DeviationService AOL_DeviationService { get; set; }

        [Inject]
        public AOL_Azure_UserService AOL_Azure_UserService { get; set; }

        protected DeviationMasterTable deviationMasterTable;

        private List<AzureAdUser> azureUsersForDropdown;


        private List<UserDropdownItem> userList = new List<UserDropdownItem>();
        protected bool errorVisible;

        List<string> level = new List<string>() { "Major", "Minor" };
        List<string> dept = new List<string>() { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Others" };
        List<string> status = new List<string>() { "Rejected", "In Progress", "Hold", "Completed" };

        List<string> related = new List<string>() { "Product", "Material", "Procedure", "Facility", "Equipment", "Others" };

        protected override async Task OnInitializedAsync()
        {

            deviationMasterTable = new DeviationMasterTable();
            deviationMasterTable.CreatedDate = DateTime.Now;
            deviationMasterTable.Site = "Bengalore";
            deviationMasterTable.WorkflowStatus = "Open";
            // The null-conditional leaves InitiatedBy null when Security.User is null.
            deviationMasterTable.InitiatedBy = Security.User?.Name;
            deviationMasterTable.InitiatedSignDate = DateTime.Now;

            // The filter is a dynamic LINQ string whose @0 is bound to FilterParameters[0], so
            // only users whose Department equals that value are returned.
            azureUsersForDropdown = (await AOL_Azure_UserService.GetAzureAdUsers(new Radzen.Query
            {
                Filter = "i => i.Department == @0",
                FilterParameters = new object[] { "Engineering & Maintenance" },
                OrderBy = "DisplayName"
            })).ToList();

            // Only DisplayName is carried into the dropdown items; no other user field is kept.
            userList = azureUsersForDropdown.Select(x => new UserDropdownItem
            {
                Name = x.DisplayName,

            }).ToList();
        }


        [Inject] protected SecurityService Security { get; set; }



        protected async Task FormSubmit()
        {
            try
            {

                // The number is fetched at submit time, just before the save. If either call
                // throws, control goes to the catch block and no navigation happens.
                deviationMasterTable.DeviationNumber = await AOL_DeviationService.GenerateNextDeviationNumberAsync();

                await AOL_DeviationService.CreateDeviationMasterTable(deviationMasterTable);

                NotificationService.Notify(NotificationSeverity.Success, "New Deviation Created");

                NavigationManager.NavigateTo("/deviation-home");

            }
            catch (Exception)
            {
                // The record stays on the component, including any number already assigned to it.
                errorVisible = true;
                NotificationService.Notify(NotificationSeverity.Error, "Error", "Unable to create Deviation");
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Navigates away without saving the record.
            NavigationManager.NavigateTo("/deviation-home");
        }

        public class UserDropdownItem
        {
            public string Name { get; set; }
        }


    }
}
