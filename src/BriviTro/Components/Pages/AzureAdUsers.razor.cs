using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BriviTro;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/azure-ad-users")]
    public partial class AzureAdUsers
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        public AOL_Azure_UserService AOL_Azure_UserService { get; set; }

        protected IEnumerable<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> azureAdUsers;
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> grid0;
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            await grid0.GoToPage(0);

            azureAdUsers = await AOL_Azure_UserService.GetAzureAdUsers(new Query
            {
                Filter = $@"i => i.DisplayName.Contains(@0) || i.Email.Contains(@0) || i.UserPrincipalName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Department.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        protected override async Task OnInitializedAsync()
        {
            azureAdUsers = await AOL_Azure_UserService.GetAzureAdUsers(new Query
            {
                Filter = $@"i => i.DisplayName.Contains(@0) || i.Email.Contains(@0) || i.UserPrincipalName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Department.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> args)
        {
            await DialogService.OpenAsync<EditAzureAdUser>("Edit AzureAdUser", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                await AOL_Azure_UserService.ExportAzureAdUsersToCSV(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AzureAdUsers");
            }

            if (args == null || args.Value == "xlsx")
            {
                await AOL_Azure_UserService.ExportAzureAdUsersToExcel(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AzureAdUsers");
            }
        }
    }
}
