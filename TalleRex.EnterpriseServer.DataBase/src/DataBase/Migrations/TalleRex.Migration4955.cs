using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// ConnectedAt stays NULL while the device is still offline.
	/// </summary>
	[Migration(4955, "#12557: Device Connection Alerts - keep the outage row until the online alert is delivered")]
	public class Migration4955 : Migration
	{
		/// <summary>
		/// The length check makes a rerun a no-op.
		/// </summary>
		public override void Up()
		{
			// The alert state row now survives until the online alert is sent, and this
			// column is when the device connected.
			Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceConnectionAlertState', 'ConnectedAt') IS NULL
    ALTER TABLE [dbo].[DeviceConnectionAlertState] ADD [ConnectedAt] DATETIME NULL;
GO");
		}

		public override void Down()
		{
		}
	}
}
