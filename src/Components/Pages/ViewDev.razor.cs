/*
 * Loads one deviation by Id and then its actions by that deviation's number. It also prints
 * through the browser and formats dates for display.
 */
using BriviTro.Models.AOL_Deviation;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BriviTro.Components.Pages
{
    public partial class ViewDev
    {
        [Parameter]
        public int Id { get; set; }

        protected DeviationMasterTable deviation;
        private List<DeviationAction> actions = new();

        protected override async Task OnInitializedAsync()
        {
            deviation = await AOL_DeviationService.GetDeviationMasterTableById(Id);
            // This needs the first result's DeviationNumber, so the two loads must run in this
            // order.
            actions = await AOL_DeviationService.GetDeviationActionsByDeviationNumber(deviation.DeviationNumber);
        }

        protected async Task Print()
        {
            await JSRuntime.InvokeVoidAsync("window.print");
        }

        protected string FormatDate(DateTime? value)
        {
            // A null date shows as an empty string.
            if (!value.HasValue)
                return "";

            return value.Value.ToString("dd/MM/yyyy HH:mm");
        }
    }
}
