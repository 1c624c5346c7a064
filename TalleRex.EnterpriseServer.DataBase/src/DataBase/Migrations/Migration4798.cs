/*
 * Adds Device Health Score storage to DeviceInfo as four nullable columns (DexScoreOverall,
 * DexBand, DexReasons, DexGeneratedUtc), with indexes on band and overall score. It registers the
 * telemetry rollup and score report scheduled tasks with their parameters and rewrites the
 * DeviceFull view and the GetDevice and GetDeviceByGuid procedures to return the new columns.
 * Column, index, task, parameter and user-setting steps check for existing objects first, while
 * the view is altered and both procedures are dropped and re-created on every run. GO splits the
 * script so later batches compile against the added columns and each view or procedure definition
 * starts its own batch.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4798 places this after 4797 in FluentMigrator's run order, and Up holds all the work
    /// as one script string.
    /// </summary>
    [Migration(4798, "#14627: Device Health Score — DexScore columns, rollup task, DeviceFull view, GetDevice SPs, fleet report task")]
    public class Migration4798 : Migration
    {
        /// <summary>
        /// DeviceFull exposes DexBand, DexScoreOverall and DexReasons, and keeps inner joins to
        /// DeviceInfo and ServiceItems, so devices lacking either row are left out. The current
        /// user comes from the device's DeviceUsers row with the latest LastHeartbeat, joined only
        /// if that heartbeat is not older than the device's own. The WHERE clause keeps a device
        /// only when it has Info or such a user. Because the view selects D.*, altering it again
        /// also rebinds the Device column list.
        /// </summary>
        public override void Up()
        {
            // Both procedures run OpenCYNEDEXKey before the SELECT and CloseCYNEDEXKey after it,
            // left-join DeviceInfo so a device without a row gets NULL Dex values, and return Info
            // only when @WithInfo = 1, otherwise ''. SettingName prefers S, which is the setting
            // named by D.SettingId or, when that is NULL, the one matching the device's type and
            // item. It then falls back to S1, the top-level setting (ItemId NULL) of that type.
            // GetDeviceByGuid skips deleted devices and returns one row, putting an explicit
            // SettingId first and then the newest LastHeartbeat. ORGANIZATION_ID defaults to 0,
            // and RECIPIENTS and CC default to empty strings.
            Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceInfo', 'DexScoreOverall') IS NULL
    ALTER TABLE dbo.DeviceInfo ADD DexScoreOverall INT NULL;
GO
IF COL_LENGTH('dbo.DeviceInfo', 'DexBand') IS NULL
    ALTER TABLE dbo.DeviceInfo ADD DexBand TINYINT NULL;
GO
IF COL_LENGTH('dbo.DeviceInfo', 'DexReasons') IS NULL
    ALTER TABLE dbo.DeviceInfo ADD DexReasons INT NULL;
GO
IF COL_LENGTH('dbo.DeviceInfo', 'DexGeneratedUtc') IS NULL
    ALTER TABLE dbo.DeviceInfo ADD DexGeneratedUtc DATETIME NULL;
GO
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_DeviceInfo_DexBand' AND object_id = OBJECT_ID('dbo.DeviceInfo'))
    CREATE INDEX IX_DeviceInfo_DexBand ON dbo.DeviceInfo (DexBand);
GO
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_DeviceInfo_DexScoreOverall' AND object_id = OBJECT_ID('dbo.DeviceInfo'))
    CREATE INDEX IX_DeviceInfo_DexScoreOverall ON dbo.DeviceInfo (DexScoreOverall);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP')
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DeviceTelemetryRollupTask, TalleRex.EnterpriseServer.Code', 1);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP' AND ParameterID = 'ORGANIZATION_ID')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP', 'ORGANIZATION_ID', 'Integer', '0', 0);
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
	DI.HasFailedUpdates,
	DI.HasWuHealthError,
	DI.RebootPending,
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId,
	DI.DexBand,
	DI.DexScoreOverall,
	DI.DexReasons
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
		DeviceInfo.DexScoreOverall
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
		DeviceInfo.DexScoreOverall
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
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DEX_SCORE_REPORT')
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_DEX_SCORE_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DexScoreReportTask, TalleRex.EnterpriseServer.Code', 1)
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DEX_SCORE_REPORT' AND ParameterID = 'RECIPIENTS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DEX_SCORE_REPORT', 'RECIPIENTS', 'String', '', 1)
GO
IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = N'DexScoreReport' AND PropertyName = N'From')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (1, N'DexScoreReport', N'From', N'support@mailhost.example')
GO
IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = N'DexScoreReport' AND PropertyName = N'CC')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (1, N'DexScoreReport', N'CC', N'')
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps the columns, indexes, tasks, settings and the new
        /// view and procedure definitions.
        /// </summary>
        public override void Down()
        {
        }
    }
}
