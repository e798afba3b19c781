using BriviTro;
using BriviTro.Services;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.EntityFrameworkCore;
using Radzen;

AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
var contextTypes = new List<Type>();

// Every DbContext comes in through here: "DatabaseProvider" picks SQL Server (production) or PostgreSQL (this machine).
void AddDatabase<TContext>() where TContext : DbContext
{
    builder.Services.AddDbContext<TContext>((services, options) =>
    {
        var configuration = services.GetRequiredService<IConfiguration>();
        var connectionString = configuration.GetConnectionString(typeof(TContext).Name.Replace("Context", "") + "Connection");
        if (configuration["DatabaseProvider"] == "SqlServer")
            options.UseSqlServer(connectionString);
        else
            options.UseNpgsql(connectionString);
    });
    contextTypes.Add(typeof(TContext));
}

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddControllers();
builder.Services.AddRadzenComponents();
builder.Services.AddRadzenCookieThemeService(options =>
{
    options.Name = "BriviTroTheme";
    options.Duration = TimeSpan.FromDays(365);
});
builder.Services.AddHttpClient();
builder.Services.AddHttpContextAccessor();

builder.Services.AddAuthentication(options =>
{
    options.DefaultScheme = CookieAuthenticationDefaults.AuthenticationScheme;
    options.DefaultChallengeScheme = CookieAuthenticationDefaults.AuthenticationScheme;
})
.AddCookie(options =>
{
    options.LoginPath = "/Account/Login";
    options.ReturnUrlParameter = "redirectUri";
})
.AddOpenIdConnect(options =>
{
    var azureAd = builder.Configuration.GetSection("AzureAd");
    options.Authority = $"{azureAd["Instance"]?.TrimEnd('/')}/{azureAd["TenantId"]}/v2.0";
    options.ClientId = azureAd["ClientId"];
    options.ClientSecret = azureAd["ClientSecret"];
    options.ResponseType = "code";
    options.CallbackPath = azureAd["CallbackPath"] ?? "/signin-oidc";
    options.SignedOutCallbackPath = azureAd["SignedOutCallbackPath"] ?? "/signout-callback-oidc";
    options.MapInboundClaims = false;
    options.Scope.Add("profile");
    options.Scope.Add("email");
    options.TokenValidationParameters.NameClaimType = "name";
    options.TokenValidationParameters.RoleClaimType = "roles";
});
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();

builder.Services.AddScoped<SecurityService>();
builder.Services.AddScoped<LoadingService>();

// Modules: each adds its contexts (AddDatabase) and services under its own line.
// issue 3: Audit trail and Azure AD users
AddDatabase<BriviTro.Data.Audit_TrailContext>();
AddDatabase<BriviTro.Data.AOL_Azure_UserContext>();
builder.Services.AddScoped<Audit_TrailService>();
builder.Services.AddScoped<AOL_Azure_UserService>();
builder.Services.AddScoped<AzureAdReadService>();
builder.Services.AddHostedService<AzureAdSyncService>();

// issue 4: Daily logbooks

// issue 5: Daily checklists

// issue 6: Certificates

// issue 7: Equipment and history cards

// issue 8: Master checklists and PM

// issue 9: Inventory and PR/PO

// issue 10: Work logs

// issue 11: Tickets

// issue 12: Projects

// issue 13: Safety audit actions

// issue 14: Deviations
AddDatabase<BriviTro.Data.AOL_DeviationContext>();
builder.Services.AddScoped<AOL_DeviationService>();

// issue 15: Change control and CAPA

// issue 16: MIS report


var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    foreach (var contextType in contextTypes)
    {
        ((DbContext)scope.ServiceProvider.GetRequiredService(contextType)).Database.EnsureCreated();
    }
}

app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

public partial class Program { }
