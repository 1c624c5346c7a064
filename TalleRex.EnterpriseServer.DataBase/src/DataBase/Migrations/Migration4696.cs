/*
 * Adds a DisableIpBasedLocation bit to dbo.Device and recreates GetDevice and GetDeviceByGuid so
 * both return it. The script is one Execute.Sql call split into batches by GO. The column is added
 * first, the dependent views are refreshed next, and only then are the procedures dropped and
 * recreated. Each CREATE PROCEDURE has to start its own batch. Down is empty, so a rollback leaves
 * the column and the new procedures in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Existing Device rows get 0 because the column is NOT NULL with DEFAULT(0). The sys.columns check
/// lets the script rerun without failing on the ALTER.
/// </summary>
[Migration(4696, "[#14177] Add DisableIpBasedLocation flag to Device table")]
public class Migration4696 : Migration
{
    public override void Up()
    {
        // GetDeviceByGuid skips deleted devices and returns only the TOP 1 row when more than one
        // matches. The ORDER BY puts rows with a SettingId first and then the latest
        // LastHeartbeat. For example, two rows with NULL SettingId and heartbeats at 10:00 and
        // 10:05 yield the 10:05 row. Unlike GetDevice, it also returns WindowsAutopilotState. It
        // has no DeviceSettingsView, user or asset joins. In both procedures the decrypt calls run
        // between OpenCYNEDEXKey and CloseCYNEDEXKey.
        Execute.Sql(
            """
            IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'DisableIpBasedLocation')
            BEGIN
                ALTER TABLE [dbo].[Device] ADD DisableIpBasedLocation BIT NOT NULL DEFAULT(0);
            END
            GO

            -- Refresh views that use D.* from Device so they pick up the new column
            EXEC sp_refreshview N'DeviceFull';
            GO
            EXEC sp_refreshview N'DeviceView';
            GO
            EXEC sp_refreshview N'DeviceInfoView';
            GO

            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
            DROP PROCEDURE [dbo].[GetDevice]
            GO
            CREATE PROCEDURE [dbo].[GetDevice]
            (
            	@Id INT,
            	@WithInfo BIT
            )
            AS
            BEGIN
            	EXEC OpenCYNEDEXKey

            	SELECT
            		D.ID,
            		D.[Guid],
            		D.Name,
            		FriendlyName,
            		D.ItemID,
            		UserItemID,
            		LastHeartbeat,
            		CurrentUser,
            		CurrentUserId,
            		Deleted,
            		ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
            		D.IsRemoteAd,
            		D.IoTName,
            		Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(DeviceInfo.Info), '') ELSE '' END,
            		DS.AdSyncEnabled,
            		DS.VeeamEnabled,
            		OrganizationLocationId,
            		DS.VeeamLastConnectResult,
            		DS.VeeamLastConnectMessage,
            		D.DeviceType,
            		D.SettingId,
            		Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
            		D.UpdateInProcess,
            		D.IntuneCompliantStatus,
            		ISNULL(S.SettingName, S1.SettingName) as SettingName,
            		D.ExcludeFromIntuneCompliance,
            		D.ExclusionReason,
            		D.ExclusionReasonUpdatedBy,
            		D.ExclusionReasonUpdatedOn,
            		u.FullName AS ExclusionReasonUpdatedByFullName,
            		D.IpGeolocationDataId,
            		SI.PackageId,
            		D.AssetId,
            		assets.Name as AssetName,
            		D.AzureAdMigrationStatus,
            		D.AzureAdMigrationStatusDescription,
            		D.DisableIpBasedLocation
            	FROM Device D with (NOLOCK)
            		JOIN ServiceItems SI ON SI.ItemID = D.ItemId
            		LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
            		LEFT JOIN DeviceSettingsView DS on DS.ID = D.ID
            		JOIN DeviceItemView DI on DI.ID = D.ID
            		LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
            		LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
            		LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
            		LEFT JOIN AssetManagerAssets assets ON assets.Id = D.AssetId
            	WHERE D.ID = @Id

            	EXEC CloseCYNEDEXKey
            END
            GO

            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceByGuid')
            DROP PROCEDURE [dbo].[GetDeviceByGuid]
            GO
            CREATE PROCEDURE [dbo].[GetDeviceByGuid]
            (
            	@DeviceGuid uniqueidentifier,
            	@WithInfo BIT
            )
            AS
            BEGIN
            	EXEC OpenCYNEDEXKey;

            	SELECT TOP 1
            		D.ID,
            		D.[Guid],
            		Name,
            		FriendlyName,
            		D.ItemID,
                    SI.PackageID,
            		UserItemID,
            		LastHeartbeat,
            		CurrentUser,
            		CurrentUserId,
            		Deleted,
            		ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
            		D.IsRemoteAd,
            		D.IoTName,
            		Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(DeviceInfo.Info), '') ELSE '' END,
            		OrganizationLocationId,
            		D.DeviceType,
            		D.SettingId,
            		Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
            		D.IntuneCompliantStatus,
            		ISNULL(S.SettingName, S1.SettingName) as SettingName,
            		D.ExcludeFromIntuneCompliance,
            		D.ExclusionReason,
            		D.ExclusionReasonUpdatedBy,
            		D.ExclusionReasonUpdatedOn,
            		D.IpGeolocationDataId,
            		DeviceInfo.WindowsAutopilotState,
            		D.DisableIpBasedLocation
            	FROM Device D with (NOLOCK)
            		LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
            		JOIN DeviceItemView DI ON DI.ID=D.ID
            		INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
            		LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
            		LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
            	WHERE D.Guid = @DeviceGuid AND D.Deleted = 0
            	ORDER BY CASE WHEN D.SettingId IS NOT NULL THEN 0 ELSE 1 END, D.LastHeartbeat DESC

            	EXEC CloseCYNEDEXKey;
            END
            GO
            """);
    }

    public override void Down()
    {
    }
}
