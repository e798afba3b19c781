/*
 * Loads one ticket by the routed Id, then finds the spare parts used on it by fetching inventory
 * usages and keeping those whose ReferenceDocNo matches the ticket number. It also prints the page
 * and formats dates for display.
 */
using BriviTro.Models.AOL_Inventory;
using BriviTro.Models.LANRAVEX_TICKET;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace BriviTro.Components.Pages
{
    public partial class TicketView
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Parameter]
        public int Id { get; set; }

        protected BriviTro.Models.LANRAVEX_TICKET.Ticket ticket;
        private List<InventoryUsage> sparesUsed = new();

        protected override async Task OnInitializedAsync()
        {
            ticket = await LANRAVEX_TICKETService.GetTicketById(Id);
            var usageResult = await LANRAVEX_InventoryService.GetInventoryUsages(new Query());
            // The matching happens here in memory on the returned usages, and a ticket with no
            // matches leaves the list empty.
            sparesUsed = usageResult.Where(x => x.ReferenceDocNo == ticket.TicketNumber).ToList();
        }

        protected async Task Print()
        {
            await JSRuntime.InvokeVoidAsync("window.print");
        }

        protected string FormatDate(DateTime? value)
        {
            if (!value.HasValue)
                return "";

            // This is a day-first, 24-hour format, so 2:07 PM shows as 14:07.
            return value.Value.ToString("dd/MM/yyyy HH:mm");
        }
    }
}
