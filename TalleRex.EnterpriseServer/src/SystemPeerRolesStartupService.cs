using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Runs once at every Enterprise Server start. It adds rows for permissions introduced in this
    /// version to the system peer roles that already exist, so existing tenants get them the same as
    /// tenants that sign up later (see SystemPeerRolesSync).
    ///
    /// A failure is logged and does not stop the host; the work runs again at the next start.
    /// </summary>
    internal sealed class SystemPeerRolesStartupService : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<SystemPeerRolesStartupService> _logger;

        public SystemPeerRolesStartupService(IServiceScopeFactory scopeFactory,
            ILogger<SystemPeerRolesStartupService> logger)
        {
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        /// <summary>
        /// The work runs synchronously inside ExecuteAsync, so host start waits for it before the
        /// following hosted services start.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // A scope is created because a BackgroundService is a singleton and cannot take
                // scoped services such as the data context factory directly.
                using var scope = _scopeFactory.CreateScope();
                using var dbContext = scope.ServiceProvider.GetRequiredService<IDbContextFactory>().Create();

                // bring peer roles that predate the new permissions up to date (see SystemPeerRolesSync)
                int addedRows = SystemPeerRolesSync.AddMissingPermissions(dbContext);

                // Zero rows is the normal case once every role is up to date, so nothing is logged
                // then.
                if (addedRows > 0)
                    _logger.LogInformation("System peer roles: {Count} permission rows added for new permissions.", addedRows);
            }
            catch (Exception ex)
            {
                // Logged and swallowed: an exception escaping ExecuteAsync would fault this service just
                // because of a database hiccup during start. Anything that failed here is retried on the
                // next start.
                _logger.LogWarning(ex, "System peer roles: adding new permissions failed. It runs again at the next start.");
            }
            return Task.CompletedTask;
        }
    }
}
