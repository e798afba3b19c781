/*
 * Renders a page title, a header card and a responsive row of buttons, one for each entry in
 * tiles. Each button navigates to its tile's route. The page requires an authenticated user
 * through Authorize.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // The "Quality Records" hub of the menu and Index: tiles to the quality dashboards.
    [Authorize]
    [Route("/quality--records")]
    public class QualityRecords : ComponentBase
    {
        /// <summary>
        /// The order of this array is the order of the buttons on screen. Adding an entry adds a
        /// button with no other change, but its Route must match a page's route to lead anywhere.
        /// </summary>
        private static readonly (string Text, string Icon, string Route, ButtonStyle Style)[] tiles =
        {
            ("Deviation", "report_problem", "/deviation-home", ButtonStyle.Warning),
            ("Change Control (CCF)", "published_with_changes", "/cc-f-home", ButtonStyle.Info),
            ("CAPA", "task_alt", "/capa-home", ButtonStyle.Success),
            ("Safety", "health_and_safety", "/safety-home", ButtonStyle.Danger),
        };

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title, separate from the visible heading in the card.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Quality Records")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(3);
            builder.AddComponentParameter(4, "Style", "padding:20px; border-radius:14px; margin-bottom:20px");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenText>(6);
                card.AddComponentParameter(7, "Text", "Quality Records");
                card.AddComponentParameter(8, "TextStyle", TextStyle.H4);
                card.CloseComponent();

                card.OpenComponent<RadzenText>(9);
                card.AddComponentParameter(10, "Text", "Deviations, change controls, CAPA and safety");
                card.AddComponentParameter(11, "Style", "color:#6b7280");
                card.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(12);
            builder.AddComponentParameter(13, "Gap", "20px");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
            {
                // Each iteration reuses sequence numbers 15–24, so Blazor matches the buttons by
                // position between renders.
                foreach (var tile in tiles)
                {
                    row.OpenComponent<RadzenColumn>(15);
                    // On a 12-column grid each tile fills a whole row on small screens. From the
                    // medium breakpoint up, SizeMD 3 puts four tiles per row (12 / 3 = 4).
                    row.AddComponentParameter(16, "Size", (int?)12);
                    row.AddComponentParameter(17, "SizeMD", (int?)3);
                    row.AddAttribute(18, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenButton>(19);
                        column.AddComponentParameter(20, "Text", tile.Text);
                        column.AddComponentParameter(21, "Icon", tile.Icon);
                        column.AddComponentParameter(22, "ButtonStyle", tile.Style);
                        column.AddComponentParameter(23, "Style", "width: 100%; height: 100px; font-weight: bold; border-radius: 8px");
                        // foreach gives each iteration its own tile variable, so each lambda
                        // navigates to its own tile's route and not to the last one.
                        column.AddComponentParameter(24, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo(tile.Route)));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
