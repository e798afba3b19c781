/*
 * Backs a page of log-book links, where each protected handler sends the user to one fixed route
 * through the injected NavigationManager, with no parameters, state or return value. Because the
 * handlers keep nothing between calls, they can be invoked in any order or repeatedly. Each call
 * navigates inside the running app without a full page reload and adds a history entry, so Back
 * returns to this page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
namespace BriviTro.Components.Pages
{


public partial class DailyLogBooks    {
        /// <summary>
        /// The framework fills these properties before the component renders, and the default!
        /// initialiser only silences nullable warnings. Of the injected services, the handlers
        /// below use only NavigationManager.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
protected IJSRuntime JSRuntime { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected NavigationManager NavigationManager { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected DialogService DialogService { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected TooltipService TooltipService { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected ContextMenuService ContextMenuService { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected NotificationService NotificationService { get; set; } = default!;
        [Microsoft.AspNetCore.Components.Inject]
protected SecurityService Security { get; set; } = default!;

    /// <summary>
    /// forceLoad set to false keeps navigation inside the running app, and replace set to false
    /// pushes a new history entry instead of overwriting the current one. The leading slash makes
    /// the route resolve from the app's base URI rather than from the current page's path.
    /// </summary>
    protected void report()
    {
     NavigationManager.NavigateTo("/logbook-reports",false,false);
    
    }
/// <summary>
/// The handlers a, b, c, d, e and f all navigate to the same deviation master tables route, so
/// calling any of them has the same result.
/// </summary>
protected void a()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }

protected void b()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }
protected void c()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }

protected void d()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }

protected void e()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }

protected void f()
    {
     NavigationManager.NavigateTo("/deviation-master-tables",false,false);
    
    }

protected void staticswitchchecklists()
    {
     NavigationManager.NavigateTo("/static-switch-checklists",false,false);
    
    }
	protected void dailychecklistdetectors()
    {
     NavigationManager.NavigateTo("/daily-checklist-detectors",false,false);
    
    }

protected void dailychecklistrefrigeratorfreezerincubators()
    {
     NavigationManager.NavigateTo("/daily-checklist-refrigerator-freezer-incubators",false,false);
    
    }
protected void dieseltankmonitorings()
    {
     NavigationManager.NavigateTo("/diesel-tank-monitorings",false,false);
    
    }
	protected void feederdailychecklists()
    {
     NavigationManager.NavigateTo("/feeder-daily-checklists",false,false);
    
    }

	    protected void roommonitoringlogs()
    {
     NavigationManager.NavigateTo("/room-monitoring-logs",false,false);
    
    }

protected void UpsDailyChecklists()
{
    NavigationManager.NavigateTo("/ups-daily-checklists", false, false);
}
protected void Ln2TankDailyChecklists()
{
    NavigationManager.NavigateTo("/ln2-tank-daily-checklists", false, false);
}
protected void FireHydrantSystemChecklists()
{
    NavigationManager.NavigateTo("/fire-hydrant-system-checklists", false, false);
}
protected void FireHydrantPumpCriticalLogs()
{
    NavigationManager.NavigateTo("/fire-hydrant-pump-critical-logs", false, false);
}



protected void FireAlarmSystemChecklists()
{
    NavigationManager.NavigateTo("/fire-alarm-system-checklists", false, false);
}
protected void DgDailyChecklists()
{
    NavigationManager.NavigateTo("/dg-daily-checklists", false, false);
}
/// <summary>
/// The one-argument overload leaves forceLoad and replace at their false defaults, so this
/// navigates the same way as the other handlers.
/// </summary>
protected void AirCompressorChecklists() => NavigationManager.NavigateTo("/air-compressor-checklists");



	 /// <summary>
	 /// Navigates to the same route as dailychecklistdetectors, so either handler opens the same
	 /// page.
	 /// </summary>
	 protected void ed()
    {
     NavigationManager.NavigateTo("/daily-checklist-detectors",false,false);
    
    }

    /// <summary>
    /// Navigates to the utility daily checklists route with the same client-side, history-adding
    /// navigation.
    /// </summary>
    protected void utility()
    {
     NavigationManager.NavigateTo("/utility-daily-checklists",false,false);
    
    }}}
