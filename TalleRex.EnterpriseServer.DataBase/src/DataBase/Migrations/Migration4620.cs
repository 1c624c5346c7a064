/*
 * Adds AzureAdMigrationStatus columns to Device and exposes them through the DeviceFull view and
 * the GetDevice procedure. The column batches run first, then the view, then the procedure, each
 * in its own GO batch, since ALTER VIEW and ALTER PROCEDURE must start a batch.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4620, "#13692: [Autopilot] Register device in Azure AAD")]
	public class Migration4620 : Migration
	{
		/// <summary>
		/// A view's D.* column list is fixed when the view is compiled, so re-altering DeviceFull
		/// is what makes the new columns appear in it. The DU subquery keeps the newest-heartbeat
		/// user rows for each device and joins them only when that heartbeat is not older than the
		/// device's. With a device heartbeat of 8 and user heartbeats 5 and 9, the user at 9 is
		/// current; if the newest were 7, CurrentUser is null.
		/// </summary>
		public override void Up()
		{
			// Columns are added before the view and procedure are altered, because D.* and
			// GetDevice must find them. DEFAULT(0) fills existing devices.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'AzureAdMigrationStatus')
BEGIN
    ALTER TABLE [dbo].[Device] ADD AzureAdMigrationStatus INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'AzureAdMigrationStatusDescription')
BEGIN
    ALTER TABLE [dbo].[Device] ADD AzureAdMigrationStatusDescription nvarchar(max);
END
GO

ALTER VIEW [dbo].[DeviceFull]
AS
SELECT 
	D.*,
	DU.ID as DeviceUserId,
	DU.Name as DeviceUser,
	DU.AccountID as CurrentUserId,
	CurrentUser = EA.DisplayName,
	UserItemID = EA.ItemID,
	DI.AgentVersion,
	DI.LowestDiskFreeSpace,
	DI.IsFirewallOptimal,
	DI.IsAntivirusOptimal,
	DI.IsOperationSystemMeetSla,
	DI.CriticalUpdatesEarliestDate,
	DI.HasOptionalUpdate,
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId
FROM Device D WITH (NOLOCK)
JOIN DeviceInfo DI WITH(NOLOCK) ON DI.Id = D.ID
JOIN ServiceItems SI ON SI.ItemID = D.ItemID
LEFT JOIN
(SELECT DU.*
	FROM DeviceUsers DU  WITH (NOLOCK)
	JOIN (SELECT DU.DeviceId, MAX(DU.LastHeartbeat) as LastHeartbeat
	FROM DeviceUsers DU WITH (NOLOCK)
	GROUP BY DeviceId) DUG
	ON DUG.DeviceId = DU.DeviceId AND DUG.LastHeartbeat = DU.LastHeartbeat
) DU ON D.ID = DU.DeviceId AND DU.LastHeartbeat >= D.LastHeartbeat
LEFT JOIN ExchangeAccounts EA  WITH(NOLOCK) on EA.AccountID = DU.AccountID
WHERE DI.Info IS NOT NULL OR DU.ID IS NOT NULL
GO

ALTER PROCEDURE [dbo].[GetDevice]	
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
JOIN ServiceItems SI ON SI.ItemID= D.ItemId
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceSettingsView DS on DS.ID = D.ID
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

		/// <summary>
		/// Makes no changes, so the added columns remain after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
