/*
 * Redefines two device read procedures. GetDeviceByGuid returns at most one non-deleted row for a
 * GUID that may span several organisation items. GetDevice reads one device by Id, using optional
 * joins that keep the row when settings, user or asset data is missing. Both procedures run their
 * query between OpenCYNEDEXKey and CloseCYNEDEXKey and decrypt ApiKey, Info and Settings in the
 * select list. Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Reduces load from repeated API Key authentication lookups.
    /// 
    /// Fix: 
    /// - GetDeviceByGuid: returns TOP 1 non-deleted device (Deleted=0), preferring records with a
    ///   SettingId and then the most recent heartbeat
    /// - GetDevice: use LEFT JOIN for DeviceSettingsView and WinAgentSettings lookups
    /// </summary>
    [Migration(4676, "Fix ScreenConnect DDoS: GetDeviceByGuid returns TOP 1 non-deleted, GetDevice uses LEFT JOIN for DeviceSettingsView")]
    public class Migration4676 : Migration
    {
        public override void Up()
        {
            // Rows are ranked with SettingId set first, then by newest LastHeartbeat. Example: a
            // GUID under item 5 (no SettingId, heartbeat today) and under item 7 (SettingId 12,
            // heartbeat yesterday) returns the item 7 row. Inner joins to DeviceItemView and
            // ServiceItems mean that a device lacking either yields no row. SettingName takes the
            // explicit or item-and-type-matching setting (S) and falls back to the global setting
            // for the device type (S1).
            Execute.Sql(@"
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
		DeviceInfo.WindowsAutopilotState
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
");

            // GetDevice has no Deleted filter, so it still returns deleted devices by Id.
            // ServiceItems and DeviceItemView must have a row. DeviceSettingsView, UsersDecrypted
            // and AssetManagerAssets are LEFT JOINs, so their columns come back NULL when no row
            // exists. Info is decrypted only when @WithInfo is 1 and is '' otherwise. Settings
            // falls back to the raw column when decryption yields NULL.
            Execute.Sql(@"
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
		D.AzureAdMigrationStatusDescription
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
");
        }

        public override void Down()
        {
        }
    }
}
