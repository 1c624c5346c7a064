/*
 * Recreates DeviceView over Device, exposing its columns plus a computed IsOnline bit.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(16, "DeviceView: alter")]
public class Migration0016 : Migration
{
    public override void Up()
    {
        // IsOnline is 1 while LastHeartbeat plus 600 seconds is at or after the server time, so a
        // heartbeat at 12:00:00 stays online until 12:10:00. A NULL heartbeat gives 0. GO
        // separates the drop because CREATE VIEW must start its own batch.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceView')
	DROP VIEW DeviceView
GO
CREATE VIEW [dbo].[DeviceView]
AS
SELECT 
	  [ID]
      ,[Guid]
      ,[Name]
      ,[LastHeartbeat]
      ,[Info]
      ,[Deleted]
      ,[ApiKey]
      ,[IsRemoteAd]
      ,[Settings]
      ,[LastBackupSyncDate]
      ,[ItemID]
      ,[IoTName]
      ,[OrganizationLocationId]
      ,[VeeamLicenseExpirationDate]
      ,[FriendlyName]
      ,[DeviceType]
      ,[SettingId]
      ,[UpdateInProcess],
	CAST(CASE WHEN DATEADD(ss, 600, D.LastHeartbeat)>=GETDATE() THEN 1 ELSE 0 END as bit) as IsOnline
FROM Device D with (NOLOCK)
GO
");
    }

    public override void Down()
    {
    }
}
