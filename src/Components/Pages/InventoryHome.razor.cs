/*
 * Shows an inventory dashboard at /inventory-home, built as a hand-written render tree instead of
 * Razor markup. On initialization it loads the item code masters through the injected inventory
 * service, and BuildDashboard reduces that list to four counters. BuildRenderTree emits the page
 * title and an inline style block, then a stack whose content comes from three helpers, each in
 * its own region: a header banner, a row of four metric buttons and a quick-actions card. The
 * buttons only navigate, either to item pages or to the item list with a filter query string taken
 * from the panel that was clicked.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_Inventory;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Marks the page as needing an authorized user and maps it to the /inventory-home route.
    /// </summary>
    [Authorize]
    [Route("/inventory-home")]
    public class InventoryHome : ComponentBase
    {
        /// <summary>
        /// This markup goes verbatim to AddMarkupContent, so it lands in the page as a real style
        /// element on every render. The class names here must match the class strings given to the
        /// components below, such as dashboard-card and metric-panel-btn, or the styling stops
        /// applying without any error.
        /// </summary>
        private const string DashboardStyles = @"<style>
    /* Premium Root Design Tokens */
    .dashboard-container {
        background: #f8fafc;
        padding: 1.5rem;
        min-height: 100vh;
    }

    .dashboard-card {
        border: none !important;
        border-radius: 12px !important;
        box-shadow: 0 4px 6px -1px rgba(0,0,0,0.05), 0 2px 4px -1px rgba(0,0,0,0.03) !important;
        background: #ffffff;
    }

    /* Refined Metric Panel Components */
    .metric-panel-btn {
        width: 100%; 
        padding: 24px !important; 
        border-radius: 12px !important; 
        height: 130px !important;
        border: none !important;
        box-shadow: 0 4px 6px -1px rgba(0,0,0,0.04) !important;
        transition: transform 0.2s cubic-bezier(0.4, 0, 0.2, 1), box-shadow 0.2s cubic-bezier(0.4, 0, 0.2, 1) !important;
        text-align: left !important;
    }

    .metric-panel-btn:hover {
        transform: translateY(-3px);
        box-shadow: 0 10px 15px -3px rgba(0,0,0,0.08) !important;
        filter: brightness(0.98);
    }

    .panel-header-text {
        font-size: 0.875rem !important;
        font-weight: 600 !important;
        text-transform: uppercase;
        letter-spacing: 0.05em;
        opacity: 0.85;
    }

    .panel-value-text {
        font-weight: 700 !important;
        margin-top: 4px;
    }

    /* Quick Action Button styling overrides */
    .action-panel-btn {
        width: 100%; 
        height: 80px !important; 
        border-radius: 12px !important;
        border: 1.5px solid #e2e8f0 !important;
        background: #ffffff !important;
        font-weight: 600 !important;
        transition: all 0.2s ease !important;
    }

    .action-panel-btn:hover {
        background: #f8fafc !important;
        border-color: #cbd5e1 !important;
        transform: translateY(-1px);
    }
</style>

";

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
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Null until OnInitializedAsync finishes its await. Only BuildDashboard reads it; the
        /// render code reads the counters instead, so the first render, which happens before
        /// loading completes, touches no list and shows zeros.
        /// </summary>
        private List<ItemCodeMaster> itemData;

        // Summary States
        private int totalItems = 0;
        private int inStock = 0;
        private int lowStock = 0;
        private int outOfStock = 0;

        /// <summary>
        /// Runs once per component instance and passes a new Radzen Query with nothing set. A null
        /// result becomes an empty list, so BuildDashboard counts 0 everywhere instead of throwing.
        /// When this task completes, Blazor renders again with the filled counters.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            itemData = (await LANRAVEX_InventoryService.GetItemCodeMasters(new Radzen.Query()))?.ToList() ?? new();
            BuildDashboard();
        }

        /// <summary>
        /// Null quantities and minimums count as 0. With a non-negative MinStock the three groups
        /// do not overlap: above the minimum is in stock, from 1 up to the minimum is low, and
        /// exactly 0 is out. For example, stock 3 with minimum 5 is low, stock 6 with minimum 5 is
        /// in stock, and a null stock is out. A negative quantity falls into none of them, so the
        /// three counts need not add up to totalItems.
        /// </summary>
        private void BuildDashboard()
        {
            totalItems = itemData.Count;
            inStock = itemData.Count(x => (x.StockQuantity ?? 0) > (x.MinStock ?? 0));
            lowStock = itemData.Count(x => (x.StockQuantity ?? 0) > 0 && (x.StockQuantity ?? 0) <= (x.MinStock ?? 0));
            outOfStock = itemData.Count(x => (x.StockQuantity ?? 0) == 0);
        }

        /// <summary>
        /// The filter string goes into the query string as given. The values from
        /// RenderMetricPanels are plain lowercase words, so the target page receives them unchanged
        /// as its filter parameter.
        /// </summary>
        protected void NavigateToFiltered(string filter)
        {
            NavigationManager.NavigateTo($"/item-code-masters?filter={filter}");
        }

        /// <summary>
        /// Navigation targets for the header button and the quick-action buttons. Each is wrapped
        /// in a MouseEventArgs callback where it is used.
        /// </summary>
        protected void add() => NavigationManager.NavigateTo("/add-item-code-master");
        protected void item() => NavigationManager.NavigateTo("/item-code-masters");
        protected void use() => NavigationManager.NavigateTo("/inventory-usages");

        /// <summary>
        /// Sequence numbers here only need to be unique within this method. Each helper called
        /// inside the stack's ChildContent opens its own region, which starts a fresh sequence
        /// scope, so the helpers can restart at 0 without clashing with this method or with each
        /// other.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text as a ChildContent fragment, which sets the browser tab
            // title.
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Inventory Dashboard")));
            builder.CloseComponent();
            builder.AddMarkupContent(2, DashboardStyles);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dashboard-container");
            builder.OpenComponent<RadzenStack>(5);
            builder.AddComponentParameter(6, "Gap", "24");
            // The sections are drawn top to bottom in this order, with the stack's gap between
            // them. They read the counters at render time, so each re-render shows the current
            // values.
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content =>
            {
                RenderHeaderBanner(content);
                RenderMetricPanels(content);
                RenderQuickActions(content);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Header banner
        private void RenderHeaderBanner(RenderTreeBuilder builder)
        {
            // Region keys 10, 100 and 200 only have to differ between the sibling helpers in the
            // same fragment. Inside each region, numbering restarts from 0, and every nested
            // lambda gets its own builder with its own numbering.
            builder.OpenRegion(10);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "class", "dashboard-card");
            builder.AddComponentParameter(2, "Style", "padding: 24px; background: linear-gradient(135deg, #ecfeff, #ffffff); margin-bottom: 0px;");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenRow>(0);
                card.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                card.AddComponentParameter(2, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(0);
                    // The two columns take 8 and 4 of the twelve-column grid at medium width and
                    // up, which puts the title on the left and the create button on the right.
                    row.AddComponentParameter(1, "SizeMD", (int?)8);
                    row.AddComponentParameter(2, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(0);
                        column.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
                        column.AddComponentParameter(2, "AlignItems", AlignItems.Center);
                        column.AddComponentParameter(3, "Gap", "16px");
                        column.AddComponentParameter(4, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<RadzenIcon>(0);
                            stack.AddComponentParameter(1, "Icon", "inventory");
                            stack.AddComponentParameter(2, "Style", "font-size: 42px; color: #0891b2;");
                            stack.CloseComponent();

                            // Numbering goes on after the icon's numbers because both siblings
                            // share this builder and need distinct sequence numbers for diffing.
                            stack.OpenComponent<RadzenStack>(3);
                            stack.AddComponentParameter(4, "Gap", "2");
                            stack.AddComponentParameter(5, "ChildContent", (RenderFragment)(titles =>
                            {
                                titles.OpenComponent<RadzenText>(0);
                                titles.AddComponentParameter(1, "Text", "Inventory Dashboard");
                                titles.AddComponentParameter(2, "TextStyle", TextStyle.H4);
                                titles.AddComponentParameter(3, "Style", "font-weight: 700; color: #1e293b; margin: 0;");
                                titles.CloseComponent();

                                titles.OpenComponent<RadzenText>(4);
                                titles.AddComponentParameter(5, "Text", "Monitor stock, inward, outward and inventory status");
                                titles.AddComponentParameter(6, "Style", "color: #64748b; margin: 0;");
                                titles.CloseComponent();
                            }));
                            stack.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(3);
                    row.AddComponentParameter(4, "SizeMD", (int?)4);
                    row.AddComponentParameter(5, "Style", "text-align:right;");
                    row.AddComponentParameter(6, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenButton>(0);
                        column.AddComponentParameter(1, "Icon", "add_box");
                        column.AddComponentParameter(2, "Text", "Create New Item");
                        column.AddComponentParameter(3, "ButtonStyle", ButtonStyle.Primary);
                        column.AddComponentParameter(4, "Style", "background: #0891b2; border: none; border-radius: 8px; width: 221px; height: 46px; font-weight: 600; box-shadow: 0 4px 6px -1px rgba(8,145,178,0.2);");
                        // The callback is bound to this component and calls add, which opens the
                        // add-item page.
                        column.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, add));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // Metric panels (row)
        private void RenderMetricPanels(RenderTreeBuilder builder)
        {
            builder.OpenRegion(100);
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "Gap", "20");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(row =>
            {
                // The four calls write into the same row fragment, so each gets its own region
                // sequence, 0 to 3. The filter string is what NavigateToFiltered later puts in the
                // URL, and the number shown is the counter set by BuildDashboard.
                RenderMetricPanel(row, 0, "all", "linear-gradient(135deg, #f0f9ff, #e0f2fe)", "#0369a1", "Total Items", totalItems, "inventory_2");
                RenderMetricPanel(row, 1, "instock", "linear-gradient(135deg, #f0fdf4, #dcfce7)", "#15803d", "In Stock", inStock, "check_circle");
                RenderMetricPanel(row, 2, "lowstock", "linear-gradient(135deg, #fff7ed, #ffedd5)", "#c2410c", "Low Stock", lowStock, "warning");
                RenderMetricPanel(row, 3, "outofstock", "linear-gradient(135deg, #fff5f5, #ffe2e2)", "#b91c1c", "Out of Stock", outOfStock, "cancel");
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one clickable metric tile in a quarter-width column: title and value stacked on
        /// the left, a faded icon on the right. The click lambda captures this call's filter, so
        /// each tile navigates with its own value; for example, the Low Stock tile leads to
        /// /item-code-masters?filter=lowstock.
        /// </summary>
        private void RenderMetricPanel(RenderTreeBuilder builder, int sequence, string filter, string background, string color, string title, int value, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "SizeMD", (int?)3);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddComponentParameter(1, "class", "metric-panel-btn");
                // The background is a CSS gradient string. The color is reused on the value text
                // below, so the number matches the tile's accent.
                column.AddComponentParameter(2, "Style", $"background: {background}; color: {color};");
                column.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToFiltered(filter)));
                column.AddComponentParameter(4, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<RadzenStack>(0);
                    button.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
                    button.AddComponentParameter(2, "JustifyContent", JustifyContent.SpaceBetween);
                    button.AddComponentParameter(3, "AlignItems", AlignItems.Center);
                    button.AddComponentParameter(4, "Style", "width: 100%; height: 100%;");
                    button.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<RadzenStack>(0);
                        content.AddComponentParameter(1, "Gap", "0");
                        content.AddComponentParameter(2, "AlignItems", AlignItems.Start);
                        content.AddComponentParameter(3, "ChildContent", (RenderFragment)(texts =>
                        {
                            texts.OpenComponent<RadzenText>(0);
                            texts.AddComponentParameter(1, "class", "panel-header-text");
                            texts.AddComponentParameter(2, "Text", title);
                            texts.CloseComponent();

                            texts.OpenComponent<RadzenText>(3);
                            texts.AddComponentParameter(4, "class", "panel-value-text");
                            texts.AddComponentParameter(5, "Text", value.ToString());
                            texts.AddComponentParameter(6, "TextStyle", TextStyle.H3);
                            texts.AddComponentParameter(7, "Style", $"color: {color};");
                            texts.CloseComponent();
                        }));
                        content.CloseComponent();

                        content.OpenComponent<RadzenIcon>(4);
                        content.AddComponentParameter(5, "Icon", icon);
                        content.AddComponentParameter(6, "Style", "font-size: 42px; opacity: 0.25;");
                        content.CloseComponent();
                    }));
                    button.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // Quick actions
        private void RenderQuickActions(RenderTreeBuilder builder)
        {
            builder.OpenRegion(200);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "class", "dashboard-card");
            builder.AddComponentParameter(2, "Style", "padding: 24px;");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenText>(0);
                card.AddComponentParameter(1, "Text", "Quick Actions Menu");
                card.AddComponentParameter(2, "TextStyle", TextStyle.Subtitle1);
                card.AddComponentParameter(3, "Style", "font-weight: 700; color: #1e293b; margin-bottom: 20px;");
                card.CloseComponent();

                card.OpenComponent<RadzenRow>(4);
                card.AddComponentParameter(5, "Gap", "16");
                // Four columns of SizeMD 3 fill one twelve-column row at medium width and up.
                card.AddComponentParameter(6, "ChildContent", (RenderFragment)(row =>
                {
                    // Inventory Master
                    RenderActionButton(row, 0, "store", "Inventory Master", "#475569", item);
                    // Inventory Usage
                    RenderActionButton(row, 1, "wifi_home", "Inventory Usage", "#0284c7", use);
                    // Inward Entry
                    RenderActionButton(row, 2, "north", "Inward Entry", "#16a34a", null, false);
                    // Stock Report Download
                    RenderActionButton(row, 3, "assessment", "Stock Report", "#9333ea", null, false);
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// click is optional: when it is null no Click parameter is added, so the button has no
        /// handler. visible defaults to true, and only false sends Visible, which keeps Radzen from
        /// rendering the button while the surrounding column is still emitted. Sequence numbers 6
        /// and 7 stay fixed whether or not these parameters are added, so diffing lines them up the
        /// same way on every render.
        /// </summary>
        private void RenderActionButton(RenderTreeBuilder builder, int sequence, string icon, string text, string color, Action click, bool visible = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "SizeMD", (int?)3);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddComponentParameter(1, "class", "action-panel-btn");
                column.AddComponentParameter(2, "Variant", Variant.Outlined);
                column.AddComponentParameter(3, "Icon", icon);
                column.AddComponentParameter(4, "Text", text);
                column.AddComponentParameter(5, "Style", $"color: {color};");
                if (click != null)
                {
                    column.AddComponentParameter(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, click));
                }
                if (!visible)
                {
                    column.AddComponentParameter(7, "Visible", false);
                }
                column.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
