/*
 * Moves ScreenConnectHelpers from a DeviceId column to CreationDeviceId by copying the values,
 * then adds a foreign key to Device that deletes helper rows along with their device.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3093, "#3035: ScreenConnectHelper: ability to work with different sessions simultaneously")]
    public class Migration3093 : Migration
    {
        public override void Up()
        {
			// The column check turns a rerun into a no-op. The UPDATE and the new key go through
			// sp_executesql so that they compile after the column exists, and DropFk removes the
			// old key so DeviceId can be dropped.
			Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'CreationDeviceId' AND Object_ID = Object_ID(N'dbo.ScreenConnectHelpers'))
BEGIN
	ALTER TABLE [dbo].[ScreenConnectHelpers] ADD CreationDeviceId int NULL;
	exec sp_executesql N'UPDATE ScreenConnectHelpers SET CreationDeviceId=DeviceId WHERE CreationDeviceId IS NULL';
	exec dbo.DropFk @table = 'ScreenConnectHelpers', @column = 'DeviceId';
	ALTER TABLE [dbo].[ScreenConnectHelpers] DROP COLUMN DeviceId;
	exec sp_executesql N'ALTER TABLE ScreenConnectHelpers ADD FOREIGN KEY (CreationDeviceId) REFERENCES Device(ID) ON DELETE CASCADE';
END
GO");
        }

		public override void Down()
		{
		}
	}
}
