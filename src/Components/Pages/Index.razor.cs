/*
 * Backs the authorized home page: each handler checks the current user's roles through the
 * security service, then either routes within the app or opens an external intranet address in a
 * new browser tab. Ten handlers move within the app through the navigation manager. The other two
 * read a URL from configuration and call the browser's open function through JS interop. A user
 * who holds none of the listed roles is sent to the unauthorized route instead. The handlers keep
 * no state between calls, so they can run in any order.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using BriviTro.Services;
using Microsoft.Extensions.Configuration;

namespace BriviTro.Components.Pages
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    public partial class Index
    {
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
        /// <summary>
        /// Private, unlike the other injected services; only PMAnalytical uses it.
        /// </summary>
        [Inject]
        private LoadingService LoadingService { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Holds the intranet URLs that scada and ems open.
        /// </summary>
        [Inject]
        protected IConfiguration Configuration { get; set; }

        /// <summary>
        /// Admits any of four roles, TRAC_SMT among them; the checks short-circuit, so the first
        /// matching role ends the test. The same four-role set guards PMAnalytical, MISReport,
        /// safety, scada and ems.
        /// </summary>
        protected void TicketsAnalytical()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                NavigationManager.NavigateTo("/ticket-analytical");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        /// <summary>
        /// Uses the narrower three-role set without TRAC_SMT, as prpo, quality, Inventory, project
        /// and projectdoc do. A user holding only TRAC_SMT who triggers any of these lands on the
        /// unauthorized route.
        /// </summary>
        protected void WorkAnalytical()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                NavigationManager.NavigateTo("/work-analytical");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void PMAnalytical()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                // Only this handler shows the loading indicator before navigating, and only on the
                // allowed path. Nothing in this class hides it again.
                LoadingService.Show();
                NavigationManager.NavigateTo("/pm-analytics");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void MISReport()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                NavigationManager.NavigateTo("/mis-report");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void prpo()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                NavigationManager.NavigateTo("/prpo-home");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void safety()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                NavigationManager.NavigateTo("/safety-home");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void quality()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                NavigationManager.NavigateTo("/quality--records");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }
        protected void Inventory()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                NavigationManager.NavigateTo("/inventory-home");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void project()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                NavigationManager.NavigateTo("/project-home");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected void projectdoc()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer"))
            {
                // Carries SOP as the filter query parameter on the project documents route.
                NavigationManager.NavigateTo("/project-documents?filter=SOP");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected async System.Threading.Tasks.Task scada()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                // Opens the value under Intranet:ScadaUrl in a new tab through the browser's
                // window.open, so the current page stays in place. The value is read from
                // configuration at click time rather than cached in this component.
                await this.JSRuntime.InvokeVoidAsync("open", Configuration["Intranet:ScadaUrl"], "_blank");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }

        protected async System.Threading.Tasks.Task ems()
        {
            if (Security.IsInRole("TRAC_Admin") || Security.IsInRole("TRAC_Manager") || Security.IsInRole("TRAC_Engineer") || Security.IsInRole("TRAC_SMT"))
            {
                // Follows the same pattern as scada with the Intranet:EmsUrl key; only the denial
                // path uses the navigation manager.
                await this.JSRuntime.InvokeVoidAsync("open", Configuration["Intranet:EmsUrl"], "_blank");
            }
            else
            {
                NavigationManager.NavigateTo("/unauthorized");
            }
        }
    }
}
