/*
 * Renames the WinAgentSettingsKeys row named AzureDevicesGroupName to AzureDevicesGroupId; once
 * renamed, running the UPDATE again matches nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4840, "#14966: Rename WinAgentSettingsKeys 'AzureDevicesGroupName' to 'AzureDevicesGroupId'")]
    public class Migration4840 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE WinAgentSettingsKeys SET Name='AzureDevicesGroupId' WHERE Name='AzureDevicesGroupName';
GO");
        }


        public override void Down()
        {
        }
    }
}
