/*
 * Adds a HeartbeatCommandFlag bit field to Device, copies pending DeviceCommands entries into it
 * as bits, and then drops that table and its procedures.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration((long)ReleaseDbVersion.Release3130, "#3519: Devices - remove DeviceCommands table")]
	public class Migration3130 : Migration
	{
		public override void Up()
		{
			// NOT NULL with default 0 gives every existing Device row the value 0 when the column
			// is added.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'HeartbeatCommandFlag' AND [object_id] = OBJECT_ID(N'Device'))
BEGIN
	ALTER TABLE Device ADD HeartbeatCommandFlag int NOT NULL default 0;
END
GO
");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}

	[Migration((long)ReleaseDbVersion.Release3131, "#3519: Devices - remove DeviceCommands table - fix1")]
	public class Migration3131 : Migration
	{
		public override void Up()
		{
			// Runs only while DeviceCommands exists, so a rerun does nothing. Bit 1 marks a
			// ProvisioningIoTCommand and bit 2 a UserlessRegistredCommand; a device with both gets
			// 3, and bits already set are kept. The drops come after the updates, which read
			// DeviceCommands.
			Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'DeviceCommands')
BEGIN
    UPDATE DEVICE SET HeartbeatCommandFlag=HeartbeatCommandFlag|1 WHERE ID IN (select distinct DeviceId FROM DeviceCommands where CommandType = 'TalleRex.Providers.WinAgent.Commands.ProvisioningIoTCommand')
    UPDATE DEVICE SET HeartbeatCommandFlag=HeartbeatCommandFlag|2 WHERE ID IN (select distinct DeviceId FROM DeviceCommands where CommandType = 'TalleRex.Providers.WinAgent.Commands.UserlessRegistredCommand')
    DROP PROCEDURE AddDeviceCommand;
    DROP PROCEDURE DeleteDeviceCommand;
    DROP PROCEDURE GetDeviceCommandsPaged;
    DROP PROCEDURE GetDeviceCommandById;
    DROP PROCEDURE GetDeviceCommandsPagedByDeviceId;
    DROP TABLE DeviceCommands;
END
GO
");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
