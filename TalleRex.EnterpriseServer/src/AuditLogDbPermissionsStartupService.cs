using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;

namespace TalleRex.EnterpriseServer;

/// <summary>
/// Grants the main database's users their permissions on the audit log database, once at every
/// Enterprise Server start, when one is detected (the scheduler service does the same before it
/// starts: TalleRex.SchedulerService's Program.ApplyAuditLogDbPermissions). A failure is logged and does not stop the host.
/// </summary>
internal sealed class AuditLogDbPermissionsStartupService : BackgroundService
{
    private readonly IServiceScopeFactory scopeFactory;
    private readonly ILogger<AuditLogDbPermissionsStartupService> logger;

    public AuditLogDbPermissionsStartupService(IServiceScopeFactory scopeFactory, ILogger<AuditLogDbPermissionsStartupService> logger)
    {
        this.scopeFactory = scopeFactory;
        this.logger = logger;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            using IServiceScope scope = this.scopeFactory.CreateScope();
            IDataProvider dp = scope.ServiceProvider.GetRequiredService<IDataProvider>();
            string auditDb = AuditLogPermissionsHelper.DetectAuditLogDbName(dp.ConnectionString);
            // No audit log database detected: nothing to grant.
            if (string.IsNullOrEmpty(auditDb))
                return Task.CompletedTask;

            AuditLogPermissionsHelper.GrantMainDbUsers(dp.ConnectionString, auditDb, msg => this.logger.LogInformation("{Message}", msg));
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "Audit log database permissions: granting failed. It runs again at the next start.");
        }
        return Task.CompletedTask;
    }
}
