/*
 * Maps device types to asset types and device info properties to asset type properties, and links
 * Device rows to assets through a nullable AssetId. It also redefines the DeviceFull view and the
 * GetDevice procedure. Every table and column addition is guarded by an existence check, while the
 * view and procedure are replaced by unconditional ALTER statements. The GO-separated batches run
 * in order, so the mapping table exists before the property table and the view are built on it.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4592, "#13508: [Assets] Auto Fill setting + create Asset from Device")]
    public class Migration4592 : Migration
    {
        /// <summary>
        /// The UNIQUE constraint allows at most one mapping per DeviceType. Deleting an asset type
        /// cascades to its mappings, and deleting an asset type property cascades to its property
        /// rows. MappingId has no cascade, so a mapping that still has property rows cannot be
        /// deleted directly. Deleting an asset sets Device.AssetId to NULL and leaves the device in
        /// place.
        /// </summary>
        public override void Up()
        {
            // Because the view is redefined with D.*, it now exposes the new AssetId column. For
            // each device it keeps the DeviceUsers row with the latest LastHeartbeat, and only if
            // that row is not older than the device's own. Devices with neither DeviceInfo.Info
            // nor such a user are excluded. GetDevice calls OpenCYNEDEXKey before decrypting and
            // CloseCYNEDEXKey afterwards. It decrypts Info only when @WithInfo = 1 and returns ''
            // otherwise. SettingName prefers a setting matched by SettingId, or by type and item
            // when SettingId is NULL, and falls back to a setting for the type with a NULL ItemId.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerDeviceMapping')
BEGIN
    CREATE TABLE [dbo].AssetManagerDeviceMapping(
        [Id] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [AssetTypeId] INT NOT NULL,
		[DeviceType] INT NOT NULL,
        FOREIGN KEY(AssetTypeId) REFERENCES [dbo].[AssetManagerAssetTypes] (Id) ON DELETE CASCADE,
		CONSTRAINT UQ_AssetManagerDeviceMapping_DeviceType UNIQUE(DeviceType)
    )
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerDeviceMappingProperty')
BEGIN
    CREATE TABLE [dbo].AssetManagerDeviceMappingProperty(
        [Id] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[MappingId] INT NOT NULL,
        [DeviceInfoProperty] NVARCHAR(max) NOT NULL,
		[AssetTypePropertyId] INT NOT NULL,
        FOREIGN KEY([MappingId]) REFERENCES [dbo].[AssetManagerDeviceMapping] ([Id]),
		FOREIGN KEY([AssetTypePropertyId]) REFERENCES [dbo].[AssetManagerAssetTypeProperties] ([Id]) ON DELETE CASCADE
    )
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'AssetId' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device] ADD AssetId int NULL;
    ALTER TABLE Device ADD FOREIGN KEY([AssetId]) REFERENCES [dbo].[AssetManagerAssets] ([Id]) ON DELETE SET NULL;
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
	Name,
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
	SI.PackageId
FROM Device D with (NOLOCK)
JOIN ServiceItems SI ON SI.ItemID= D.ItemId
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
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
