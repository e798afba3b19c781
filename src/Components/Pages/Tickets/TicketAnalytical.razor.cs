/*
 * Loads all tickets once when the page initialises. It counts five status values and builds two
 * chart series, by work type and by priority, each sorted largest first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/ticket-analytical")]
    public partial class TicketAnalytical
    {
        private int OpenTickets;
        private int AssignedTickets;
        private int OnHoldTickets;
        private int RejectedTickets;
        private int ClosedTickets;
        private List<MISReport.ChartData> WorkTypeChartData;
        private List<MISReport.ChartData> PriorityChartData;

        [Inject]
        public AOL_TICKETService AOL_TICKETService { get; set; }

        // All tickets, by the status values the ticket pages write (AddTicket: "Open"; EditTicket: "Assigned", "On Hold", "Rejected", "Closed").
        protected override async Task OnInitializedAsync()
        {
            var tickets = (await AOL_TICKETService.GetTickets()).ToList();

            // These are exact, case-sensitive matches; a ticket with any other status is in no
            // counter.
            OpenTickets = tickets.Count(x => x.TicketStatus == "Open");
            AssignedTickets = tickets.Count(x => x.TicketStatus == "Assigned");
            OnHoldTickets = tickets.Count(x => x.TicketStatus == "On Hold");
            RejectedTickets = tickets.Count(x => x.TicketStatus == "Rejected");
            ClosedTickets = tickets.Count(x => x.TicketStatus == "Closed");

            // Groups by the raw value, so "High" and "high" become separate categories. Blank keys
            // are shown as "Unknown". OrderByDescending is stable, so groups with equal counts
            // keep their first-appearance order.
            WorkTypeChartData = tickets
                .GroupBy(x => x.WorkType)
                .Select(g => new MISReport.ChartData { Category = string.IsNullOrWhiteSpace(g.Key) ? "Unknown" : g.Key, Value = g.Count() })
                .OrderByDescending(x => x.Value)
                .ToList();

            PriorityChartData = tickets
                .GroupBy(x => x.Priority)
                .Select(g => new MISReport.ChartData { Category = string.IsNullOrWhiteSpace(g.Key) ? "Unknown" : g.Key, Value = g.Count() })
                .OrderByDescending(x => x.Value)
                .ToList();
        }
    }
}
