/*
 * Builds an authenticated dashboard page entirely in C# by overriding BuildRenderTree instead of
 * using Razor markup. Each section (header, summary cards, quick actions, heading, recent list) is
 * a RenderFragment handed to AddRow, which nests it through the AddColumn, AddCard and AddText
 * helpers into Radzen components. The figures shown are fixed: summary counts are literal strings
 * and the recent list comes from a field filled when the component is created. Sequence numbers
 * restart at 0 inside each fragment because every ChildContent fragment is rendered by its own
 * child component.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/capa-home")]
    public class CAPAHome : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        protected DialogService DialogService { get; set; } = default!;

        [Inject]
        protected TooltipService TooltipService { get; set; } = default!;

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; } = default!;

        [Inject]
        protected NotificationService NotificationService { get; set; } = default!;

        [Inject]
        protected SecurityService Security { get; set; } = default!;

        /// <summary>
        /// Due dates are offsets from DateTime.Today taken when the component is constructed, so
        /// AddDays(-7) always lands one week back. Status text and BadgeStyle are set by hand and
        /// are not worked out from DueDate.
        /// </summary>
        List<RecentCCF> RecentCCFs = new()
        {
            new RecentCCF{ CCFNumber="CCF-2024-010", Status="Under Review", DueDate=DateTime.Today.AddDays(5), Description="Change in SOP", BadgeStyle=Radzen.BadgeStyle.Warning},
            new RecentCCF{ CCFNumber="CCF-2024-009", Status="Approved", DueDate=DateTime.Today.AddDays(-2), Description="Vendor change", BadgeStyle=Radzen.BadgeStyle.Success},
            new RecentCCF{ CCFNumber="CCF-2024-008", Status="In Progress", DueDate=DateTime.Today.AddDays(3), Description="Process update", BadgeStyle=Radzen.BadgeStyle.Info},
            new RecentCCF{ CCFNumber="CCF-2024-007", Status="Overdue", DueDate=DateTime.Today.AddDays(-7), Description="Sampling change", BadgeStyle=Radzen.BadgeStyle.Danger},
        };

        /// <summary>
        /// Top-level sequence numbers 0 to 6 are literals so Blazor's diffing can match the same
        /// frames on every render. Computing them or reordering them at runtime would defeat that
        /// matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The PageTitle content becomes the browser tab title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "CAPAHome")));
            builder.CloseComponent();

            AddRow(builder, 2, null, "margin-bottom:20px", null, RenderHeader);
            AddRow(builder, 3, "20px", "margin-bottom:25px", null, RenderSummaryCards);
            AddRow(builder, 4, null, "margin-bottom:30px", null, RenderQuickActions);
            AddRow(builder, 5, null, "margin-bottom:10px", null, row =>
                AddColumn(row, 0, null, null, col => AddText(col, 0, "Recent CAPAs (Last 10)", TextStyle.H5, null)));
            AddRow(builder, 6, "16px", null, null, RenderRecentCCFs);
        }

        /// <summary>
        /// The header is one full-width card whose inner row splits 8/4 from medium screens up. The
        /// title sits on the left and the button is right-aligned.
        /// </summary>
        private static void RenderHeader(RenderTreeBuilder row)
        {
            AddColumn(row, 0, null, null, col =>
                AddCard(col, 0, "padding:20px; border-radius:14px;", card =>
                    AddRow(card, 0, null, null, AlignItems.Center, inner =>
                    {
                        AddColumn(inner, 0, 8, null, left =>
                        {
                            AddText(left, 0, "CAPA Dashboard", TextStyle.H4, null);
                            AddText(left, 1, "Monitor, track and manage CAPA", null, "color:#6b7280");
                        });
                        AddColumn(inner, 1, 4, "text-align:right", right =>
                        {
                            right.OpenComponent<RadzenButton>(0);
                            right.AddComponentParameter(1, "Icon", "add_circle");
                            right.AddComponentParameter(2, "Text", "Create CAPA");
                            right.AddComponentParameter(3, "ButtonStyle", ButtonStyle.Primary);
                            right.CloseComponent();
                        });
                    })));
        }

        /// <summary>
        /// Four columns with SizeMD 3 fill the 12-column grid exactly, so the cards sit four across
        /// on medium screens and stack on smaller ones.
        /// </summary>
        private static void RenderSummaryCards(RenderTreeBuilder row)
        {
            AddSummaryCard(row, 0, "#e3f2fd", "TOTAL CAPA", "25");
            AddSummaryCard(row, 1, "#fff3e0", "UNDER REVIEW", "6");
            AddSummaryCard(row, 2, "#e8f5e9", "APPROVED", "14");
            AddSummaryCard(row, 3, "#ffebee", "OVERDUE", "2");
        }

        /// <summary>
        /// The action buttons reuse the same 3-of-12 column width as the summary cards, giving four
        /// buttons per row from medium screens up.
        /// </summary>
        private static void RenderQuickActions(RenderTreeBuilder row)
        {
            AddColumn(row, 0, null, null, col =>
                AddCard(col, 0, "padding:20px; border-radius:14px;", card =>
                {
                    AddText(card, 0, "Quick Actions", TextStyle.H6, null);
                    AddRow(card, 1, "15px", "margin-top:15px", null, actions =>
                    {
                        AddActionButton(actions, 0, "list", "All CAPAs");
                        AddActionButton(actions, 1, "fact_check", "Assigned to Me");
                        AddActionButton(actions, 2, "schedule", "Pending Extensions");
                        AddActionButton(actions, 3, "analytics", "Reports");
                    });
                }));
        }

        /// <summary>
        /// This is an instance method, not static, because it reads the RecentCCFs field. Every
        /// loop iteration uses sequence 0, which is the usual Blazor pattern for repeated content.
        /// No keys are set, so items are matched by position.
        /// </summary>
        private void RenderRecentCCFs(RenderTreeBuilder row)
        {
            foreach (var ccf in RecentCCFs)
            {
                // The lambdas capture the loop variable. C# gives each foreach iteration a fresh
                // variable, so every card keeps its own item. No SizeMD is passed, so each card
                // spans the full row.
                AddColumn(row, 0, null, null, col =>
                    AddCard(col, 0, "border-radius:14px; padding:16px;", card =>
                        AddRow(card, 0, null, null, AlignItems.Center, inner =>
                        {
                            AddColumn(inner, 0, 8, null, left =>
                            {
                                AddText(left, 0, ccf.CCFNumber, TextStyle.H6, null);
                                AddText(left, 1, ccf.Description, null, "color:#6b7280; margin-top:4px");
                            });
                            AddColumn(inner, 1, 4, "text-align:right", right =>
                            {
                                right.OpenComponent<RadzenBadge>(0);
                                right.AddComponentParameter(1, "Text", ccf.Status);
                                right.AddComponentParameter(2, "BadgeStyle", ccf.BadgeStyle);
                                right.CloseComponent();
                                // The format gives a two-digit day, the current culture's
                                // abbreviated month name and a four-digit year.
                                AddText(right, 3, $"Due: {ccf.DueDate:dd-MMM-yyyy}", null, "display:block; color:#374151");
                            });
                        })));
            }
        }

        /// <summary>
        /// Background is interpolated straight into the card's CSS, so it must be a valid CSS
        /// colour value.
        /// </summary>
        private static void AddSummaryCard(RenderTreeBuilder builder, int sequence, string background, string title, string count)
        {
            AddColumn(builder, sequence, 3, null, col =>
                AddCard(col, 0, $"background:{background}; border-radius:14px;", card =>
                {
                    AddText(card, 0, title, null, null);
                    AddText(card, 1, count, TextStyle.H4, null);
                }));
        }

        private static void AddActionButton(RenderTreeBuilder builder, int sequence, string icon, string text)
        {
            AddColumn(builder, sequence, 3, null, col =>
            {
                col.OpenComponent<RadzenButton>(0);
                col.AddComponentParameter(1, "Style", "width: 100%; height: 50px");
                col.AddComponentParameter(2, "Icon", icon);
                col.AddComponentParameter(3, "Text", text);
                col.AddComponentParameter(4, "Variant", Variant.Outlined);
                col.CloseComponent();
            });
        }

        /// <summary>
        /// Gap, Style and AlignItems are emitted only when supplied, leaving Radzen's defaults
        /// otherwise. Their attribute sequence numbers stay fixed at 1 to 3 whether or not earlier
        /// ones are skipped.
        /// </summary>
        private static void AddRow(RenderTreeBuilder builder, int sequence, string? gap, string? style, AlignItems? alignItems, RenderFragment content)
        {
            builder.OpenComponent<RadzenRow>(sequence);
            if (gap != null)
                builder.AddComponentParameter(1, "Gap", gap);
            if (style != null)
                builder.AddComponentParameter(2, "Style", style);
            if (alignItems.HasValue)
                builder.AddComponentParameter(3, "AlignItems", alignItems.Value);
            builder.AddComponentParameter(4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Size 12 makes every column full width on small screens. SizeMD, when given, takes over
        /// from medium widths up. For example, 8 and 4 share one row, and 3 gives four per row.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, int? sizeMD, string? style, RenderFragment content)
        {
            builder.OpenComponent<RadzenColumn>(sequence);
            builder.AddComponentParameter(1, "Size", (int?)12);
            if (sizeMD.HasValue)
                builder.AddComponentParameter(2, "SizeMD", sizeMD);
            if (style != null)
                builder.AddComponentParameter(3, "Style", style);
            builder.AddComponentParameter(4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Unlike the other helpers, Style is required here and is always passed through.
        /// </summary>
        private static void AddCard(RenderTreeBuilder builder, int sequence, string style, RenderFragment content)
        {
            builder.OpenComponent<RadzenCard>(sequence);
            builder.AddComponentParameter(1, "Style", style);
            builder.AddComponentParameter(2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Text is always passed, even when null. TextStyle and Style are added only when they have
        /// a value.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, string? text, TextStyle? textStyle, string? style)
        {
            builder.OpenComponent<RadzenText>(sequence);
            builder.AddComponentParameter(1, "Text", text);
            if (textStyle.HasValue)
                builder.AddComponentParameter(2, "TextStyle", textStyle.Value);
            if (style != null)
                builder.AddComponentParameter(3, "Style", style);
            builder.CloseComponent();
        }

        /// <summary>
        /// RecentCCF is a private view model read only by RenderRecentCCFs. It holds the badge
        /// style alongside the status instead of mapping one to the other.
        /// </summary>
        private class RecentCCF
        {
            public string? CCFNumber { get; set; }
            public string? Status { get; set; }
            public DateTime DueDate { get; set; }
            public string? Description { get; set; }
            public Radzen.BadgeStyle BadgeStyle { get; set; }
        }
    }
}
