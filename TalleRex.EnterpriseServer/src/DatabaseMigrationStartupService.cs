using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.DataBase;

namespace TalleRex.EnterpriseServer;

/// <summary>
/// Upgrades the database at every Enterprise Server start, beside the requests (the earlier generation's
/// ApplicationStartup.MigrateDb ran MigrationManager.DoMigration in a task at application start). The migrations
/// that need the server's services take them from MigrationManager.ServiceProvider. DoMigration takes a server-wide
/// lock, records its own run and reports its own failures.
/// </summary>
internal sealed class DatabaseMigrationStartupService : BackgroundService
{
    private readonly IServiceProvider serviceProvider;
    private readonly ILogger<DatabaseMigrationStartupService> logger;

    public DatabaseMigrationStartupService(IServiceProvider serviceProvider, ILogger<DatabaseMigrationStartupService> logger)
    {
        this.serviceProvider = serviceProvider;
        this.logger = logger;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.Run(() =>
        {
            try
            {
                MigrationManager.ServiceProvider = this.serviceProvider;
                using IServiceScope scope = this.serviceProvider.CreateScope();
                string connectionString = scope.ServiceProvider.GetRequiredService<IDataProvider>().ConnectionString;
                scope.ServiceProvider.GetRequiredService<IMigrationManager>().DoMigration(connectionString);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Database migration failed.");
            }
        }, stoppingToken);
    }
}
