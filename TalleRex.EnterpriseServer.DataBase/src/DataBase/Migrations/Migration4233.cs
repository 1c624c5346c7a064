/*
 * Resolves an IWindowsAgentController from MigrationManager.ServiceProvider and, only when both
 * the provider and the controller are present, calls UpdateInfoOfAllDevices. The filter it passes
 * selects devices whose AgentVersion, the column added by migration 4232, is null or empty.
 * TransactionBehavior.None tells FluentMigrator not to wrap this migration in a transaction.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4233, TransactionBehavior.None, "#1880: Devices table refactoring - 3")]
    public class Migration4233 : Migration
    {
        public override void Up()
        {
            var windowsAgentController = (IWindowsAgentController)MigrationManager.ServiceProvider?.GetService(typeof(IWindowsAgentController));
            if (windowsAgentController != null)
            {
                windowsAgentController.UpdateInfoOfAllDevices(x => x.AgentVersion == null || x.AgentVersion == "");
            }
        }

        public override void Down()
        {
        }
    }
}
