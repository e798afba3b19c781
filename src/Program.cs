/*
 * Configures and starts the web host: Blazor server components, API controllers, Radzen, cookie
 * sign-in backed by Azure AD OpenID Connect, and scoped services per module. Each DbContext
 * registered through AddDatabase is also recorded in contextTypes. After Build, startup walks that
 * list in registration order and makes sure each database exists. For the inventory context on
 * PostgreSQL, it first runs the SQL script. Only then is the request pipeline built and the app
 * run.
 */
using BriviTro;
using BriviTro.Services;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.EntityFrameworkCore;
using Radzen;

// This must run before any Npgsql use. It restores Npgsql's legacy timestamp handling, so DateTime
// values are written to timestamp columns without checks against their Kind.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
var contextTypes = new List<Type>();

// Every DbContext comes in through here: "DatabaseProvider" picks SQL Server (production) or PostgreSQL (this machine).
void AddDatabase<TContext>() where TContext : DbContext
{
    builder.Services.AddDbContext<TContext>((services, options) =>
    {
        var configuration = services.GetRequiredService<IConfiguration>();
        // The connection string name comes from the type name with every "Context" removed:
        // AOL_WORKContext looks up "AOL_WORKConnection". The lambda runs each time a context is
        // created, so DatabaseProvider is read on every creation.
        var connectionString = configuration.GetConnectionString(typeof(TContext).Name.Replace("Context", "") + "Connection");
        if (configuration["DatabaseProvider"] == "SqlServer")
            options.UseSqlServer(connectionString);
        else
            options.UseNpgsql(connectionString);
    });
    // Startup creates databases only for the types in this list. A context registered with
    // AddDbContext directly would be skipped.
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

// Cookies are both the default and the challenge scheme, so an unauthenticated request goes to
// /Account/Login. OpenID Connect runs only when a challenge names its scheme.
builder.Services.AddAuthentication(options =>
{
    options.DefaultScheme = CookieAuthenticationDefaults.AuthenticationScheme;
    options.DefaultChallengeScheme = CookieAuthenticationDefaults.AuthenticationScheme;
})
.AddCookie(options =>
{
    options.LoginPath = "/Account/Login";
    // The return address travels in redirectUri instead of the default ReturnUrl parameter.
    options.ReturnUrlParameter = "redirectUri";
})
.AddOpenIdConnect(options =>
{
    var azureAd = builder.Configuration.GetSection("AzureAd");
    // The authority is Instance without its trailing slash, then TenantId, then v2.0. For example,
    // Instance "X/" with TenantId "T" gives "X/T/v2.0".
    options.Authority = $"{azureAd["Instance"]?.TrimEnd('/')}/{azureAd["TenantId"]}/v2.0";
    options.ClientId = azureAd["ClientId"];
    options.ClientSecret = azureAd["ClientSecret"];
    // This is the authorization code flow; the client secret is sent when the code is redeemed for
    // tokens.
    options.ResponseType = "code";
    options.CallbackPath = azureAd["CallbackPath"] ?? "/signin-oidc";
    options.SignedOutCallbackPath = azureAd["SignedOutCallbackPath"] ?? "/signout-callback-oidc";
    // Inbound claims are left unmapped so the token keeps its short claim names. That is what lets
    // the "name" and "roles" claim types set below match.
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
// Audit trail and Azure AD users
AddDatabase<BriviTro.Data.Audit_TrailContext>();
AddDatabase<BriviTro.Data.AOL_Azure_UserContext>();
builder.Services.AddScoped<Audit_TrailService>();
builder.Services.AddScoped<AOL_Azure_UserService>();
builder.Services.AddScoped<AzureAdReadService>();
builder.Services.AddHostedService<AzureAdSyncService>();

// Daily logbooks
AddDatabase<BriviTro.Data.LANRAVEX_ChecklistContext>();
AddDatabase<BriviTro.Data.LANRAVEX_Checklist3Context>();
AddDatabase<BriviTro.Data.AOL_EQUIPMENT_MASTERContext>();
builder.Services.AddScoped<LANRAVEX_ChecklistService>();
builder.Services.AddScoped<LANRAVEX_Checklist3Service>();
builder.Services.AddScoped<LANRAVEX_EQUIPMENT_MASTERService>();
// set once per process: PdfSharpCore refuses a new resolver after its first use (a second test host starts Program again)
if (PdfSharpCore.Fonts.GlobalFontSettings.FontResolver != PdfFontResolver.Instance) PdfSharpCore.Fonts.GlobalFontSettings.FontResolver = PdfFontResolver.Instance;

// Daily checklists
AddDatabase<BriviTro.Data.AOL_Checklist2Context>();
builder.Services.AddScoped<LANRAVEX_Checklist2Service>();

// Certificates
AddDatabase<BriviTro.Data.AOL_CertificateContext>();
builder.Services.AddScoped<LANRAVEX_CertificateService>();

// Equipment and history cards
AddDatabase<BriviTro.Data.AOL_HistoryCardContext>();
builder.Services.AddScoped<AOL_HistoryCardService>();

// Master checklists and PM
AddDatabase<BriviTro.Data.AOL_MASTER_CHECKLISTContext>();
builder.Services.AddScoped<AOL_MASTER_CHECKLISTService>();

// Inventory and PR/PO
AddDatabase<BriviTro.Data.AOL_InventoryContext>();
AddDatabase<BriviTro.Data.AOL_PRPOContext>();
builder.Services.AddScoped<AOL_InventoryService>();
builder.Services.AddScoped<AOL_PRPOService>();
builder.Services.AddScoped<InventorySyncService>();
builder.Services.AddScoped<PRPOUploadService>();
// On PostgreSQL, EF cannot create AOL_InventoryContext's T-SQL computed column TotalCost: there the tables come from
// stubs/postgres/aol_inventory.sql, run at start before EnsureCreated (which then finds them and adds none).
void CreateInventoryTablesOnPostgreSQL(DbContext context)
{
    if (context is not BriviTro.Data.AOL_InventoryContext || !context.Database.IsNpgsql()) return;
    var creator = Microsoft.EntityFrameworkCore.Infrastructure.AccessorExtensions.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>(context);
    if (!creator.Exists()) creator.Create();
    context.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(builder.Environment.ContentRootPath, "..", "stubs", "postgres", "aol_inventory.sql")));
}

// Work logs
AddDatabase<BriviTro.Data.AOL_WORKContext>();
builder.Services.AddScoped<AOL_WORKService>();

// Tickets
AddDatabase<BriviTro.Data.AOL_TICKETContext>();
builder.Services.AddScoped<AOL_TICKETService>();
builder.Services.AddScoped<IEmailService, SmtpEmailService>();

// Projects
AddDatabase<BriviTro.Data.AOL_ProjectContext>();
builder.Services.AddScoped<AOL_ProjectService>();

// Safety audit actions
AddDatabase<BriviTro.Data.AOL_AuditActionsContext>();
builder.Services.AddScoped<AOL_AuditActionsService>();
builder.Services.AddScoped<AuditUploadService>();

// Deviations
AddDatabase<BriviTro.Data.AOL_DeviationContext>();
builder.Services.AddScoped<AOL_DeviationService>();

// Change control and CAPA
AddDatabase<BriviTro.Data.AOLCCFContext>();
builder.Services.AddScoped<AOLCCFService>();

var app = builder.Build();

// This runs once in its own scope, so the scoped contexts are disposed before any request is
// served.
using (var scope = app.Services.CreateScope())
{
    foreach (var contextType in contextTypes)
    {
        var context = (DbContext)scope.ServiceProvider.GetRequiredService(contextType);
        // This must come before EnsureCreated. For every context other than inventory on
        // PostgreSQL, it returns at once.
        CreateInventoryTablesOnPostgreSQL(context);
        context.Database.EnsureCreated();
    }
}

// Authentication must precede authorization so that [Authorize] controllers and components see the
// signed-in user.
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

public partial class Program { }
