using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Fix: GetDevice and GetDeviceByGuid returned DexBand/DexScoreOverall but NOT DexReasons.
    /// DexReasons comes from the same DeviceInfo row, so it is free - the procs only forgot it.
    /// Symptom: DeviceServiceProxy.MapToEntity mapped the result into Device.DexReasons =
    /// default(uint) ('AllGood') unconditionally, the AXE page-wide Details tooltip built its
    /// 'Why this health state?' breakdown from the AllGood branch and showed five ticks over the
    /// Critical (3) chip that sits on the page, while the device-detail page, which fetches the
    /// single row through GetDevice, showed the real reasons.
    ///
    /// The page-wide datasource (DeviceFull view) already carried DexReasons, which is why
    /// DexBand could never be Critical there either - the server derives the band from
    /// DexScoreOverall + DexReasons (DexScoreBand.Compute), so 57 (0/15, no InventoryReady on a
    /// fresh agent) + the real mask came out Good. With the row carrying the mask the server
    /// re-decides: InventoryReady (+15) -> 72 -> Critical.
    ///
    /// Added as the final column, matching the SELECT column order of both procs (a positional
    /// mapper stays coherent). Existing installations and the InstallerLite copies of this
    /// migration alter the procs with the same body.
    /// </summary>
    [Migration(4882, "Fix: GetDevice/GetDeviceByGuid missing DeviceInfo.DexReasons column (Details health tooltip always showed AllGood)")]
    public class Migration4882 : Migration
    {
        /// <summary>
        /// Each procedure is dropped and recreated, not altered, so the script runs whether or not
        /// the procedure exists. Every GO splits a batch so that CREATE PROCEDURE is first in its
        /// batch.
        /// </summary>
        public override void Up()
        {
            // GetDevice looks up by ID with no Deleted filter and returns every matching row. Info
            // is decrypted only when @WithInfo = 1 and otherwise comes back as ''. Settings falls
            // back to the stored value when decryption gives NULL.
            Execute.Sql(
@"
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
		DeviceInfo.DexReasons,
		D.PrimaryUserPrincipalName,
		D.CloudUpdateReadiness,
		D.CloudUpdateReadinessReasons,
		D.CloudUpdateReadinessEvaluatedUtc,
		D.IntuneLastSyncUtc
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
		DeviceInfo.DexReasons,
		D.PrimaryUserPrincipalName,
		D.CloudUpdateReadiness,
		D.CloudUpdateReadinessReasons,
		D.CloudUpdateReadinessEvaluatedUtc,
		D.IntuneLastSyncUtc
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
        /// Down is empty, so rolling back keeps the new procedure bodies.
        /// </summary>
        public override void Down()
        {
        }
    }
}
