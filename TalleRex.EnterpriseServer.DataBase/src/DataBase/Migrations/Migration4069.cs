/*
 * Adds a DefenderForCloudApps row to O365ResourceGroups unless a row with that Name already
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4069, "#11008: ConnectWise: Connectwise - Sync Microsoft Defender Incidents error")]
    public class Migration4069 : Migration
    {
        public override void Up()
        {
            // The INSERT gives one value and no column list, so the value fills the table's
            // columns by position.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderForCloudApps')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderForCloudApps')
END
GO");
        }

        public override void Down()
        {
        }
    }
}
