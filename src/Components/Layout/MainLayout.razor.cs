/*
 * Builds the application's page shell in code rather than in Razor markup: a header with a sidebar
 * toggle, a logo and a profile menu, a body that hosts the routed page, and a sidebar menu whose
 * items are filtered by role. BuildRenderTree emits the Radzen service host, an inline stylesheet
 * and, while LoadingService reports loading, a full-screen spinner overlay. It then hands the
 * layout's child content to BuildHeader, BuildBody and BuildSidebar. The sidebarExpanded field is
 * state they share: the header toggle flips it, the sidebar writes it back through
 * ExpandedChanged, and the body and the sidebar both read it on every render. Re-renders also
 * follow LoadingService.OnChange, which OnInitialized subscribes to and Dispose unsubscribes from.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen;
using System.Security.Claims;
using BriviTro.Services;
using Microsoft.AspNetCore.Components.Authorization;


namespace BriviTro.Components.Layout
{
    /// <summary>
    /// Layout placed around routed pages; the page content arrives through the inherited Body
    /// property and BuildBody puts it inside the RadzenBody.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Comma-separated role list reused by most staff menu items. AuthorizeView shows an item
        /// when the user holds any one of these roles, so adding a role here opens every item that
        /// uses this constant to that role.
        /// </summary>
        private const string StaffRoles = "TRAC_Admin,TRAC_Manager,TRAC_Engineer";

        /// <summary>
        /// Raw style block emitted as markup on every render. Its selectors target class names set
        /// on the components below (app-layout-grid, app-modern-header, app-modern-body,
        /// app-modern-sidebar, custom-navigation-menu, global-loader), so renaming a class in one
        /// place means renaming it in the other.
        /// </summary>
        private const string LayoutStyles = @"<style>
    /* Premium Root Layout Overrides */
    .app-layout-grid {
        grid-template-areas: 'rz-sidebar rz-header' 'rz-sidebar rz-body'; 
        background-color: #f1f5f9 !important; /* Soft neutral canvas */
    }

    /* Clean Elevated Header */
    .app-modern-header {
        background-color: #f1f5f9 !important; 
        box-shadow: none !important;
        height: 64px !important;
        display: flex;
        align-items: center;
        padding: 0 1.5rem !important;
    }

    .brand-stack {
        transition: opacity 0.2s ease;
    }

    /* Refined Floating Main Stage Body Container */
    .app-modern-body {
        background-color: #f8fafc !important; /* Premium dashboard background colors */
        border-top-left-radius: 24px !important; 
        margin-top: 4px !important; 
        margin-left: 4px !important;
        box-shadow: -4px -4px 12px rgba(15, 23, 42, 0.03);
        border-left: 1px solid rgba(226, 232, 240, 0.8);
        border-top: 1px solid rgba(226, 232, 240, 0.8);
        overflow-y: auto;
    }

    /* Removes deep internal structural container paddings that crush dashboard grids */
    .app-modern-body .rz-body-content {
        padding: 0 !important;
    }

    .layout-content-wrapper {
        padding: 1.5rem; /* Unified dashboard workspace spacing wrapper */
    }

    /* Premium Modern Sidebar */
    .app-modern-sidebar {
        background-color: #f1f5f9 !important;
        border-right: none !important;
        transition: width 0.2s cubic-bezier(0.4, 0, 0.2, 1) !important;
    }

    /* Modern Panel Menu Customizations */
    .custom-navigation-menu {
        background-color: transparent !important;
        width: 100% !important;
        padding: 0 12px !important;
    }

    /* Target Radzen's generated item links for consistent interactive styling */
    .custom-navigation-menu .rz-navigation-item-wrapper {
        margin-bottom: 4px !important;
        border-radius: 8px !important;
        overflow: hidden;
        transition: all 0.2s ease !important;
    }

    /* Hover effect matching modern ticket dashboards */
    .custom-navigation-menu .rz-navigation-item-wrapper:hover {
        background-color: rgba(14, 165, 233, 0.06) !important; /* Very soft subtle brand splash tint */
    }

    .custom-navigation-menu .rz-navigation-item-link {
        padding: 10px 16px !important;
        color: #475569 !important; /* Soft high contrast gray standard text */
        font-weight: 550 !important;
        font-size: 0.875rem !important;
    }

    /* Active state highlight tracking */
    .custom-navigation-menu .rz-navigation-item-active > .rz-navigation-item-wrapper {
        background-color: #ffffff !important;
        box-shadow: 0 4px 6px -1px rgba(0, 0, 0, 0.04), 0 2px 4px -1px rgba(0, 0, 0, 0.02) !important;
        border-left: 4px solid #16a34a !important; /* Matched to Success Green Accent from home views */
    }

    .custom-navigation-menu .rz-navigation-item-active .rz-navigation-item-link {
        color: #0f172a !important; /* Deep text value focus */
        font-weight: 700 !important;
    }

    .custom-navigation-menu .rz-navigation-item-icon {
        color: #64748b !important; /* Uniform secondary gray icon color profiles */
        font-size: 1.25rem !important;
        margin-right: 12px !important;
    }

    .custom-navigation-menu .rz-navigation-item-active .rz-navigation-item-icon {
        color: #16a34a !important; /* Icon reflects active accent colors */
    }


    .global-loader {
        position: fixed;
        inset: 0;
        background: rgba(255,255,255,0.85);
        z-index: 999999;
        display: flex;
        justify-content: center;
        align-items: center;
    }

    .loader-content {
        text-align: center;
    }


</style>";

        /// <summary>
        /// Provides the IsLoading flag and the OnChange event that show and hide the overlay.
        /// </summary>
        [Inject]
        private LoadingService LoadingService { get; set; }
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }
        [Inject]
        protected NavigationManager NavigationManager { get; set;}
        [Inject]
        protected DialogService DialogService { get; set; }
        [Inject]
        protected TooltipService TooltipService { get; set; }
        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }
        [Inject]
        protected NotificationService NotificationService { get; set; }
        /// <summary>
        /// Supplies IsAuthenticated, User and Logout to the profile menu in the header.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }
        [Inject]
        private CookieThemeService CookieThemeService { get; set; }

        /// <summary>
        /// Shared expanded state read by both RadzenBody and RadzenSidebar, so the body's width
        /// follows the sidebar's; starts expanded.
        /// </summary>
        private bool sidebarExpanded = true;

        /// <summary>
        /// Handler for the header toggle. Because the EventCallback is created with this component
        /// as receiver, the component re-renders after the flip, and the body and the sidebar both
        /// receive the new value.
        /// </summary>
        private void SidebarToggleClick()
        {
            sidebarExpanded = !sidebarExpanded;
        }

        /// <summary>
        /// Subscribes StateHasChanged so that any LoadingService change runs BuildRenderTree again
        /// and adds or removes the overlay.
        /// </summary>
        protected override void OnInitialized()
        {
            LoadingService.OnChange += StateHasChanged;
        }
        /// <summary>
        /// Removes the handler added in OnInitialized; while the handler stays subscribed, the
        /// service keeps a reference to this component and keeps calling StateHasChanged on it.
        /// </summary>
        public void Dispose()
        {
            LoadingService.OnChange -= StateHasChanged;
        }
        /// <summary>
        /// Matches the Value of the only profile menu item, "Logout", which BuildHeader sets. Any
        /// other value is ignored, so a new menu item needs its own branch here.
        /// </summary>
        protected void ProfileMenuClick(RadzenProfileMenuItem args)
        {
            if (args.Value == "Logout")
            {
                Security.Logout();
            }
        }

        /// <summary>
        /// Sequence numbers are literal constants so the renderer can match frames between renders.
        /// This method uses 0 to 15, and each child-content fragment has its own range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // RadzenComponents hosts the dialog, notification, tooltip and context-menu outlets
            // that the injected Radzen services render into.
            builder.OpenComponent<RadzenComponents>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, LayoutStyles);

            // The overlay exists only while IsLoading is true. When it is false, sequences 2 to 12
            // are absent from the tree and the layout below is unaffected.
            if (LoadingService.IsLoading)
            {
                // The global-loader class makes this div fixed over the whole viewport with a very
                // high z-index, so it covers the layout and blocks clicks on it until loading
                // ends.
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "global-loader");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "loader-content");
                builder.OpenComponent<RadzenProgressBarCircular>(6);
                builder.AddAttribute(7, "ProgressBarStyle", ProgressBarStyle.Primary);
                // The d suffix makes the boxed value a double. The value stays hidden because
                // ShowValue is false and the bar runs in indeterminate mode.
                builder.AddAttribute(8, "Value", 100d);
                builder.AddAttribute(9, "ShowValue", false);
                builder.AddAttribute(10, "Mode", ProgressBarMode.Indeterminate);
                builder.AddAttribute(11, "Style", "width:90px;height:90px;");
                builder.CloseComponent();
                builder.AddMarkupContent(12, "<h3>Please wait...</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenComponent<RadzenLayout>(13);
            builder.AddAttribute(14, "class", "app-layout-grid");
            // Children are emitted in the order header, body, sidebar. Their positions on screen
            // come from the grid areas in app-layout-grid, which put the sidebar in the left
            // column across both rows.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(layout =>
            {
                BuildHeader(layout);
                BuildBody(layout);
                BuildSidebar(layout);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Header row split into two columns of Size 6 in Radzen's 12-column grid: the toggle and
        /// the logo on the left, the profile menu on the right.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenHeader>(20);
            builder.AddAttribute(21, "class", "app-modern-header");
            builder.AddAttribute(22, "Visible", true);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenRow>(24);
                header.AddAttribute(25, "JustifyContent", JustifyContent.SpaceBetween);
                header.AddAttribute(26, "AlignItems", AlignItems.Center);
                header.AddAttribute(27, "Gap", "0");
                header.AddAttribute(28, "Style", "width: 100%;");
                header.AddAttribute(29, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(30);
                    row.AddAttribute(31, "Size", (int?)6);
                    row.AddAttribute(32, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(33);
                        column.AddAttribute(34, "AlignItems", AlignItems.Center);
                        column.AddAttribute(35, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(36, "Gap", "12px");
                        column.AddAttribute(37, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<RadzenSidebarToggle>(38);
                            // Wires the toggle to SidebarToggleClick; ExpandedChanged in
                            // BuildSidebar is the only other place that changes sidebarExpanded.
                            stack.AddAttribute(39, "Click", EventCallback.Factory.Create<EventArgs>(this, SidebarToggleClick));
                            stack.AddAttribute(40, "Style", "color: #334155; background: #ffffff; border-radius: 8px; box-shadow: 0 1px 2px 0 rgba(0,0,0,0.05); width: 38px; height: 38px; display: flex; align-items: center; justify-content: center;");
                            stack.CloseComponent();

                            stack.OpenComponent<RadzenStack>(41);
                            stack.AddAttribute(42, "Orientation", Orientation.Horizontal);
                            stack.AddAttribute(43, "AlignItems", AlignItems.Center);
                            stack.AddAttribute(44, "Gap", "8px");
                            stack.AddAttribute(45, "class", "brand-stack");
                            stack.AddAttribute(46, "ChildContent", (RenderFragment)(brand =>
                            {
                                brand.OpenComponent<RadzenImage>(47);
                                brand.AddAttribute(48, "Path", "images/bradavel b logo.png");
                                brand.AddAttribute(49, "Style", "width: 95px; height: auto; object-fit: contain;");
                                brand.CloseComponent();
                            }));
                            stack.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(50);
                    row.AddAttribute(51, "Size", (int?)6);
                    row.AddAttribute(52, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(53);
                        column.AddAttribute(54, "AlignItems", AlignItems.Center);
                        column.AddAttribute(55, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(56, "JustifyContent", JustifyContent.End);
                        column.AddAttribute(57, "Gap", "1rem");
                        column.AddAttribute(58, "ChildContent", (RenderFragment)(stack =>
                        {
                            stack.OpenComponent<RadzenProfileMenu>(59);
                            // The menu is hidden when the user is not authenticated, so the logout
                            // entry can only be reached after sign-in.
                            stack.AddAttribute(60, "Visible", Security.IsAuthenticated());
                            // Menu clicks arrive here with the clicked RadzenProfileMenuItem, and
                            // ProfileMenuClick reads its Value.
                            stack.AddAttribute(61, "Click", EventCallback.Factory.Create<RadzenProfileMenuItem>(this, ProfileMenuClick));
                            stack.AddAttribute(62, "Style", "border-radius: 5px");
                            stack.AddAttribute(63, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<RadzenProfileMenuItem>(64);
                                menu.AddAttribute(65, "Text", "Logout");
                                menu.AddAttribute(66, "Value", "Logout");
                                menu.AddAttribute(67, "Icon", "power_settings_new");
                                menu.CloseComponent();
                            }));
                            stack.AddAttribute(68, "Template", (RenderFragment)(template =>
                            {
                                // Shows the signed-in user's name; the null-conditional leaves the
                                // text empty when Security.User is null.
                                template.AddContent(69, Security.User?.Name);
                            }));
                            stack.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the routed page in a padded div. Expanded follows sidebarExpanded so the body
        /// shrinks or grows with the sidebar.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenBody>(80);
            builder.AddAttribute(81, "Expanded", sidebarExpanded);
            builder.AddAttribute(82, "class", "app-modern-body");
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(84, "div");
                body.AddAttribute(85, "class", "layout-content-wrapper");
                // Body is the routed page's content, which the router supplies to the layout.
                body.AddContent(86, Body);
                body.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sidebar set to 260px wide. ExpandedChanged writes back any change RadzenSidebar makes on
        /// its own, which keeps sidebarExpanded matching what is displayed.
        /// </summary>
        private void BuildSidebar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenSidebar>(90);
            builder.AddAttribute(91, "class", "app-modern-sidebar");
            builder.AddAttribute(92, "Style", "width: 260px");
            builder.AddAttribute(93, "Expanded", sidebarExpanded);
            // The lambda assigns the field, and because the callback's receiver is this component,
            // the layout re-renders afterwards.
            builder.AddAttribute(94, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => sidebarExpanded = value));
            builder.AddAttribute(95, "ChildContent", (RenderFragment)(sidebar =>
            {
                sidebar.OpenComponent<RadzenStack>(96);
                sidebar.AddAttribute(97, "JustifyContent", JustifyContent.SpaceBetween);
                sidebar.AddAttribute(98, "Style", "height: 100%; width: 100%; padding-top: 16px; padding-bottom: 16px;");
                sidebar.AddAttribute(99, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<RadzenPanelMenu>(100);
                    stack.AddAttribute(101, "class", "custom-navigation-menu");
                    stack.AddAttribute(102, "ChildContent", (RenderFragment)(menu =>
                    {
                        // Items appear in call order. AddMenuItem entries show for every user, and
                        // AddRoleMenuItem entries show only to users in at least one listed role.
                        // Dashboard's empty path points to the app root.
                        AddMenuItem(menu, 103, "Dashboard", "", "hallway");
                        AddRoleMenuItem(menu, 104, StaffRoles, "Project Management", "project-home", "tactic");
                        AddRoleMenuItem(menu, 105, "TRAC_User", "Tickets", "ticket-user-home", "confirmation_number");
                        // Ticket Management widens the staff roles with TRAC_Technician and
                        // TRAC_TicketsAdmin.
                        AddRoleMenuItem(menu, 106, "TRAC_Admin,TRAC_Manager,TRAC_Engineer,TRAC_Technician,TRAC_TicketsAdmin", "Ticket Management", "ticket-home", "confirmation_number");
                        AddRoleMenuItem(menu, 107, StaffRoles, "Equipment Management", "equipment-home", "microwave_gen");
                        AddRoleMenuItem(menu, 108, StaffRoles, "PM / Calibration", "pm-home", "receipt_long");
                        AddRoleMenuItem(menu, 109, StaffRoles, "Quality Records", "quality--records", "smb_share");
                        AddRoleMenuItem(menu, 110, StaffRoles, "Work Logs", "work-home", "engineering");
                        // Daily Logbooks is open to the staff roles plus TRAC_Technician.
                        AddRoleMenuItem(menu, 111, "TRAC_Admin,TRAC_Manager,TRAC_Engineer,TRAC_Technician", "Daily Logbooks", "daily-log-books", "book_4");
                        AddRoleMenuItem(menu, 112, StaffRoles, "PR & PO", "prpo-home", "shopping_cart_checkout");
                        AddRoleMenuItem(menu, 113, StaffRoles, "Inventory Management", "inventory-home", "inventory_2");
                        AddRoleMenuItem(menu, 114, StaffRoles, "Audit Trails", "audit-trails", "badge");
                        // Only users in TRAC_Admin see this item.
                        AddRoleMenuItem(menu, 117, "TRAC_Admin", "Azure AD Users", "azure-ad-users", "group");
                        AddMenuItem(menu, 115, "User Manuals", "user-manual", "dictionary");
                        AddMenuItem(menu, 116, "About Us", "about-us", "contacts_product");
                    }));
                    stack.CloseComponent();
                }));
                sidebar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence space, so the inner numbers 0 to 3 repeat
        /// across items without colliding. The outer sequence passed in must still differ for each
        /// call site.
        /// </summary>
        private static void AddMenuItem(RenderTreeBuilder builder, int sequence, string text, string path, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenPanelMenuItem>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Path", path);
            builder.AddAttribute(3, "Icon", icon);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one menu item in AuthorizeView. Roles is a comma-separated list, and the child
        /// content renders only when the current user is in any of those roles; otherwise nothing
        /// is output for this item.
        /// </summary>
        private static void AddRoleMenuItem(RenderTreeBuilder builder, int sequence, string roles, string text, string path, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Roles", roles);
            // The fragment ignores the authentication state it receives and only calls AddMenuItem
            // inside the view's own builder, where sequence 0 opens that call's own region.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => item => AddMenuItem(item, 0, text, path, icon)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
