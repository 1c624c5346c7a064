/*
 * Recreates the GetDevice and GetDeviceByGuid procedures. Beside their existing device, decrypted
 * key, setting and info columns, each now also returns the primary user principal name, license
 * eligibility, readiness reasons and evaluation time columns. Each procedure is dropped when
 * present and then created in a fresh GO batch, since SQL Server requires CREATE PROCEDURE to
 * begin its batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4833, "#14966: Expose Autopatch primary user/license/readiness columns in GetDevice/GetDeviceByGuid")]
    public class Migration4833 : Migration
    {
        /// <summary>
        /// The inner joins to ServiceItems and DeviceItemView mean that a device without matching
        /// rows there returns nothing. The decrypting calls sit between the EXEC OpenCYNEDEXKey and
        /// CloseCYNEDEXKey calls.
        /// </summary>
        public override void Up()
        {
            // Both procedures resolve SettingName the same way. S matches the row named by
            // D.SettingId or, when that is NULL, the organization's template of the device's
            // DeviceType. S1 is the global template of that type, which ISNULL uses when S finds
            // nothing. Example: SettingId NULL, DeviceType 1, ItemID 7 with no type-1 row for org
            // 7 returns the global type-1 name. Info is decrypted only when @WithInfo is 1.
            // GetDeviceByGuid keeps only Deleted = 0 rows; since one Guid can have rows under
            // several ItemIDs, it takes one row, preferring a set SettingId and then the latest
            // heartbeat.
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
		D.AzureAdMigrationStatusDescription,
		D.DisableIpBasedLocation,
		DeviceInfo.DexBand,
		DeviceInfo.DexScoreOverall,
		D.PrimaryUserPrincipalName,
		D.LicenseEligibility,
		D.DeviceReadinessReasons,
		D.AutopatchEvaluatedUtc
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
		D.DisableIpBasedLocation,
		DeviceInfo.DexBand,
		DeviceInfo.DexScoreOverall,
		D.PrimaryUserPrincipalName,
		D.LicenseEligibility,
		D.DeviceReadinessReasons,
		D.AutopatchEvaluatedUtc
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
        }

        /// <summary>
        /// Down is empty, so rolling back keeps the recreated procedures.
        /// </summary>
        public override void Down()
        {
        }
    }
}
