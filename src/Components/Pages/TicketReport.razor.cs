/*
 * Renders an authorized-only page at /ticket-report with a page title and one responsive row of
 * large coloured buttons. The render tree is built by hand in BuildRenderTree, with one button per
 * entry in the static ReportTiles table. The table is the only source of tile data, so the order
 * of entries is the order of the buttons.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Data;
using BriviTro.Models;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/ticket-report")]
    public class TicketReport : ComponentBase
    {
        /// <summary>
        /// Each tuple feeds one button: Text is its label, Icon is its icon name, and Background
        /// and Color are CSS values written into its inline style. Adding an entry adds a button.
        /// </summary>
        private static readonly (string Text, string Icon, string Background, string Color)[] ReportTiles =
        {
            ("Daily Report", "today", "#e3f2fd", "#0d47a1"),
            ("Weekly Report", "date_range", "#e8f5e9", "#1b5e20"),
            ("Monthly Report", "calendar_month", "#fff8e1", "#e65100"),
            ("Summary Report", "assessment", "#e1f5fe", "#01579b"),
        };

        [Inject] protected IJSRuntime JSRuntime { get; set; }

        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected TooltipService TooltipService { get; set; }

        [Inject] protected ContextMenuService ContextMenuService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject] protected SecurityService Security { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sequence numbers are fixed per source position, so the loop below reuses 6 to 14 for
            // every tile, and each iteration emits the same structure.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Ticket Reports")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(3);
            builder.AddComponentParameter(4, "Gap", "20px");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                foreach (var tile in ReportTiles)
                {
                    row.OpenComponent<RadzenColumn>(6);
                    row.AddComponentParameter(7, "Size", (int?)12);
                    // On the 12-column grid, each tile fills a full row on small screens and takes
                    // 3 columns from medium up, so the four tiles fill exactly one row (4 × 3 =
                    // 12).
                    row.AddComponentParameter(8, "SizeMD", (int?)3);
                    row.AddAttribute(9, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenButton>(10);
                        column.AddComponentParameter(11, "Class", "equipment-btn");
                        // For the first tile this becomes "background:#e3f2fd; color:#0d47a1;".
                        column.AddComponentParameter(12, "Style",
                            $"width:100%; height:140px; border-radius:12px; background:{tile.Background}; color:{tile.Color};");
                        column.AddComponentParameter(13, "Icon", tile.Icon);
                        column.AddComponentParameter(14, "Text", tile.Text);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }
            }));
            // Closes the RadzenRow opened at sequence 3.
            builder.CloseComponent();
        }
    }
}
