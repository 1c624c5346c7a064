using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The tables the map of devices (WindowsAgentController.GetDevicesOnMapByFilter, TalleRex.EnterpriseServer.Code) reads beside DeviceFull: each
    /// device's reported positions and climate readings, its hardware (disk space) readings, and the monitoring plug-ins
    /// it runs.
    /// </summary>
    [Migration(5051, "Map of devices: last states, hardware readings and plug-ins")]
    public class Migration5051 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF OBJECT_ID('dbo.DeviceLastStates', 'U') IS NULL
	CREATE TABLE [dbo].[DeviceLastStates](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[DeviceId] [int] NOT NULL
			CONSTRAINT [FK_DeviceLastStates_Device] REFERENCES [dbo].[Device]([ID]) ON DELETE CASCADE,
		[Lat] [decimal](9, 6) NULL,
		[Lon] [decimal](9, 6) NULL,
		[TemperatureC] [float] NULL,
		[HumidityPercent] [float] NULL,
		[Date] [datetime2](7) NOT NULL DEFAULT SYSUTCDATETIME()
	)
IF OBJECT_ID('dbo.DeviceHardwares', 'U') IS NULL
	CREATE TABLE [dbo].[DeviceHardwares](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[DeviceId] [int] NOT NULL
			CONSTRAINT [FK_DeviceHardwares_Device] REFERENCES [dbo].[Device]([ID]) ON DELETE CASCADE,
		[Success] [bit] NOT NULL DEFAULT 0,
		[FreeDriveSpace] [bigint] NULL,
		[TotalDriveSpace] [bigint] NULL,
		[Date] [datetime2](7) NOT NULL DEFAULT SYSUTCDATETIME()
	)
IF OBJECT_ID('dbo.Plugins', 'U') IS NULL
	CREATE TABLE [dbo].[Plugins](
		[Id] [nvarchar](100) NOT NULL PRIMARY KEY,
		[Name] [nvarchar](256) NOT NULL
	)
IF OBJECT_ID('dbo.DevicePlugins', 'U') IS NULL
	CREATE TABLE [dbo].[DevicePlugins](
		[DeviceId] [int] NOT NULL
			CONSTRAINT [FK_DevicePlugins_Device] REFERENCES [dbo].[Device]([ID]) ON DELETE CASCADE,
		[PluginId] [nvarchar](100) NOT NULL
			CONSTRAINT [FK_DevicePlugins_Plugins] REFERENCES [dbo].[Plugins]([Id]) ON DELETE CASCADE,
		CONSTRAINT [PK_DevicePlugins] PRIMARY KEY ([DeviceId], [PluginId])
	)");
        }

        public override void Down()
        {
        }
    }
}
