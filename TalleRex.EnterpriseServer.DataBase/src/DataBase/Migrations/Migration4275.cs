/*
 * Renames two agent setting keys and clears the stored values of the renamed URL key.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4275, "#12176: Update AIP Client installer to new Purview Information Protection Installer")]
    public class Migration4275 : Migration
    {
        public override void Up()
        {
            // Renaming in place keeps the key Ids, so values stored under the Enabled key stay
            // linked to it. The DELETE finds the key by its new name, so it only matches after the
            // rename has run.
            Execute.Sql(@"UPDATE WinAgentSettingsKeys SET Name='PurviewInfoProtectionEnabled' WHERE Name='AzureInfoProtectionEnabled';
UPDATE WinAgentSettingsKeys SET Name='PurviewInfoProtectionUrl' WHERE Name='AzureInfoProtectionUrl';
DELETE FROM WinAgentSettingsValues WHERE KeyId IN (SELECT Id FROM WinAgentSettingsKeys WHERE Name='PurviewInfoProtectionUrl');
GO");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
