using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using System.Linq;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Handles SyncMigrationSettingsCommand from Engine.
    /// Triggers immediate sync of migration status from server.
    /// </summary>
    [CommandRunner(typeof(SyncMigrationSettingsCommand))]
    public class SyncMigrationSettingsCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public bool IsLongRunning => false;

        /// <summary>
        /// Runs synchronously, so the caller waits until the migration status sync from the server
        /// finishes.
        /// </summary>
        public void Execute(object command)
        {
            Log.Info("SyncMigrationSettingsCommand received - syncing migration status from server...");
            
            // Сразу синхронизируем статус миграции с сервера
            Singleton<AzureAdMigrationService>.Inst.SyncMigrationStatusFromServer();
        }
    }
}
