/*
 * Migration 16 recreates DeviceView over Device and adds a computed IsOnline bit.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(16, "DeviceView: alter")]
    public class Migration0016 : Migration
    {
        public override void Up()
        {
            // IsOnline is 1 when LastHeartbeat plus 600 seconds is at or after GETDATE(). For
            // example, a heartbeat 9 minutes ago is online and one 11 minutes ago is not. A NULL
            // heartbeat gives 0. Device is read WITH (NOLOCK).
            Execute.Sql(
                @"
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
            throw new System.NotImplementedException();
        }
    }
}
