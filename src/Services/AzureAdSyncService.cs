/*
 * Runs as a hosted background loop that, once a day until the host stops, resolves
 * AOL_Azure_UserService from a fresh DI scope, calls SyncAzureAdUsersAsync, and logs either the
 * returned count or the failure message to the console.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BriviTro.Services;

namespace BriviTro.Services;

public class AzureAdSyncService : BackgroundService
{
    private readonly IServiceProvider _serviceProvider;

    public AzureAdSyncService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // A new scope on each pass means scoped dependencies resolved here are disposed after
            // every cycle.
            using (var scope = _serviceProvider.CreateScope())
            {
                var service =
                    scope.ServiceProvider
                    .GetRequiredService<AOL_Azure_UserService>();

                // Catching here keeps one failed sync from ending the loop.
                try
                {
                    var count =
                        await service.SyncAzureAdUsersAsync();

                    Console.WriteLine(
                        $"{count} users synced at {DateTime.Now}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(
                        "Sync failed: " + ex.Message);
                }
            }

            // The first sync runs at startup and each later one a day after the previous one
            // finishes; cancelling stoppingToken cuts the wait short.
            await Task.Delay(
                TimeSpan.FromDays(1),
                stoppingToken);
        }
    }
}
