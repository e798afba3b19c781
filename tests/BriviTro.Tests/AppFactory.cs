using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Npgsql;

namespace BriviTro.Tests;

// Starts the program's own host on the local PostgreSQL, with databases of its own ("brivitro_test_{checkout}_{name}_…"),
// dropped again when the test class is done. Content root and working directory are src/, as the README's start command has them.
public class AppFactory : WebApplicationFactory<Program>
{
    public static readonly string ContentRoot = FindContentRoot();

    // test databases of two checkouts on one machine must not meet
    private static readonly string Checkout = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(ContentRoot)))[..6].ToLowerInvariant();

    private static string FindContentRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "BriviTro.csproj"))) dir = dir.Parent;
        var src = Path.Combine(dir.FullName, "src");
        // Changes the process's working directory. This runs once, through the static field
        // initializer.
        Directory.SetCurrentDirectory(src);
        Bunit.BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(30); // test classes run side by side on a busy machine
        return src;
    }

    private readonly string name;
    private readonly List<string> connectionStrings = new();
    private bool dropped;

    public AppFactory(string name) => this.name = name;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        builder.UseContentRoot(ContentRoot);
        builder.ConfigureAppConfiguration((context, config) =>
        {
            var overrides = new Dictionary<string, string>();
            foreach (var item in config.Build().GetSection("ConnectionStrings").GetChildren())
            {
                // For name "audit", Database=brivitro_x becomes
                // Database=brivitro_test_{Checkout}_audit_x.
                var value = item.Value.Replace("Database=brivitro_", $"Database=brivitro_test_{Checkout}_{name}_");
                connectionStrings.Add(value);
                overrides[$"ConnectionStrings:{item.Key}"] = value;
            }
            // Stale databases are dropped only the first time configuration is built for this
            // factory.
            if (!dropped) DropDatabases(); // left over from a run that was stopped
            dropped = true;

            config.AddInMemoryCollection(overrides);
        });
    }

    // a client that carries the sign-in cookie the program gives after the Azure AD sign-in
    public HttpClient CreateSignedInClient(string user)
    {
        var cookie = Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(CookieAuthenticationDefaults.AuthenticationScheme);
        var principal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("name", user) }, CookieAuthenticationDefaults.AuthenticationScheme, "name", "roles"));
        var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // The ticket is sealed with the host's own cookie format, so the host reads it as a
        // signed-in user. The name claim type is "name" and the role claim type is "roles".
        client.DefaultRequestHeaders.Add("Cookie", $"{cookie.Cookie.Name}={cookie.TicketDataFormat.Protect(new AuthenticationTicket(principal, CookieAuthenticationDefaults.AuthenticationScheme))}");
        return client;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Runs after the host is disposed. WITH (FORCE) still ends any connections left open.
        DropDatabases();
        connectionStrings.Clear();
    }

    private void DropDatabases()
    {
        // Several connection strings can name the same database.
        foreach (var connectionString in connectionStrings.Distinct())
        {
            var database = new NpgsqlConnectionStringBuilder(connectionString).Database;
            // Connects to "postgres" because a database cannot be dropped from a connection to
            // itself. Pooling is off so this connection really closes.
            using var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(connectionString) { Database = "postgres", Pooling = false }.ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}

public static class TestAssemblySetup
{
    // before any host starts: the working directory must not change while WebApplicationFactory looks for its manifest
    [System.Runtime.CompilerServices.ModuleInitializer]
    public static void WorkingDirectoryAtSrc() => _ = AppFactory.ContentRoot;
}
