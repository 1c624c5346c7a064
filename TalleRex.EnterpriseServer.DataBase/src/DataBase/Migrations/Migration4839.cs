/*
 * Replaces four Device columns with three cloud-update readiness columns, then reissues the SQL
 * that reads Device so that it returns the new columns. A single Execute.Sql script runs as
 * GO-separated batches in a set order: drop the old columns, add the new ones, recreate GetDevice
 * and GetDeviceByGuid, alter GetDevicesGridPaged, and finally alter the DeviceFull view. Each
 * column step checks sys.columns first, so a step that has already taken effect is skipped if the
 * script runs again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Each drop block first reads the column's default constraint from sys.default_constraints,
    /// because SQL Server will not drop a column while a default is still bound to it. That
    /// constraint's name is usually generated, so it is fetched at run time and removed through a
    /// dynamic EXEC; a column with no default goes straight to DROP COLUMN. Blocks end with GO
    /// because FluentMigrator sends each GO-separated batch on its own, which also lets each CREATE
    /// PROCEDURE open its batch. DeviceFull is altered last because a view's * is expanded when the
    /// view is altered, so D.* then lists the new columns.
    /// </summary>
    [Migration(4839, "#14966: Consolidate Device license-eligibility/readiness columns into CloudUpdateReadiness/Reasons")]
    public class Migration4839 : Migration
    {
        /// <summary>
        /// CloudUpdateReadiness and CloudUpdateReadinessReasons are INT NOT NULL DEFAULT(0), so
        /// existing Device rows get 0, while CloudUpdateReadinessEvaluatedUtc is nullable and stays
        /// NULL until set. In GetDevice and GetDeviceByGuid, the S join uses the device's own
        /// SettingId when it has one; otherwise it takes a setting of the same DeviceType under the
        /// device's ItemID. S1 is the ItemId-NULL setting of that type, which ISNULL uses only when
        /// S yields no name. GetDeviceByGuid ignores deleted devices, and when several devices
        /// share a Guid, TOP 1 prefers one with a SettingId, then the latest LastHeartbeat.
        /// </summary>
        public override void Up()
        {
            // GetDevicesGridPaged builds its WHERE text and runs it through sp_executesql. It
            // returns the total match count first, then one page covering rows StartRow+1 to
            // StartRow+MaximumRows; StartRow 20 with MaximumRows 10 gives rows 21 to 30. Filter
            // columns come from a semicolon list, keep only names made of letters, digits,
            // underscore or dot, and are ORed as LIKE @FV, so 'Name;Username' becomes Name LIKE
            // @FV OR U.Username LIKE @FV. A sort column containing other characters falls back to
            // Name ASC. OrganizationLocationId 0 means no location, a positive value selects one
            // location, and a negative value applies no location filter.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'PrimaryUserSource')
BEGIN
    DECLARE @df_PrimaryUserSource sysname = (SELECT dc.name FROM sys.default_constraints dc
        INNER JOIN sys.columns c ON c.default_object_id = dc.object_id
        WHERE dc.parent_object_id = OBJECT_ID(N'dbo.Device') AND c.name = 'PrimaryUserSource');
    IF @df_PrimaryUserSource IS NOT NULL
        EXEC('ALTER TABLE [dbo].[Device] DROP CONSTRAINT [' + @df_PrimaryUserSource + ']');
    ALTER TABLE [dbo].[Device] DROP COLUMN PrimaryUserSource;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'LicenseEligibility')
BEGIN
    DECLARE @df_LicenseEligibility sysname = (SELECT dc.name FROM sys.default_constraints dc
        INNER JOIN sys.columns c ON c.default_object_id = dc.object_id
        WHERE dc.parent_object_id = OBJECT_ID(N'dbo.Device') AND c.name = 'LicenseEligibility');
    IF @df_LicenseEligibility IS NOT NULL
        EXEC('ALTER TABLE [dbo].[Device] DROP CONSTRAINT [' + @df_LicenseEligibility + ']');
    ALTER TABLE [dbo].[Device] DROP COLUMN LicenseEligibility;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'DeviceReadinessReasons')
BEGIN
    DECLARE @df_DeviceReadinessReasons sysname = (SELECT dc.name FROM sys.default_constraints dc
        INNER JOIN sys.columns c ON c.default_object_id = dc.object_id
        WHERE dc.parent_object_id = OBJECT_ID(N'dbo.Device') AND c.name = 'DeviceReadinessReasons');
    IF @df_DeviceReadinessReasons IS NOT NULL
        EXEC('ALTER TABLE [dbo].[Device] DROP CONSTRAINT [' + @df_DeviceReadinessReasons + ']');
    ALTER TABLE [dbo].[Device] DROP COLUMN DeviceReadinessReasons;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'AutopatchEvaluatedUtc')
BEGIN
    DECLARE @df_AutopatchEvaluatedUtc sysname = (SELECT dc.name FROM sys.default_constraints dc
        INNER JOIN sys.columns c ON c.default_object_id = dc.object_id
        WHERE dc.parent_object_id = OBJECT_ID(N'dbo.Device') AND c.name = 'AutopatchEvaluatedUtc');
    IF @df_AutopatchEvaluatedUtc IS NOT NULL
        EXEC('ALTER TABLE [dbo].[Device] DROP CONSTRAINT [' + @df_AutopatchEvaluatedUtc + ']');
    ALTER TABLE [dbo].[Device] DROP COLUMN AutopatchEvaluatedUtc;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'CloudUpdateReadiness')
BEGIN
    ALTER TABLE [dbo].[Device] ADD CloudUpdateReadiness INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'CloudUpdateReadinessReasons')
BEGIN
    ALTER TABLE [dbo].[Device] ADD CloudUpdateReadinessReasons INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'CloudUpdateReadinessEvaluatedUtc')
BEGIN
    ALTER TABLE [dbo].[Device] ADD CloudUpdateReadinessEvaluatedUtc DATETIME NULL;
END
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
		DeviceInfo.DexScoreOverall,
		D.PrimaryUserPrincipalName,
		D.CloudUpdateReadiness,
		D.CloudUpdateReadinessReasons,
		D.CloudUpdateReadinessEvaluatedUtc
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
		D.CloudUpdateReadiness,
		D.CloudUpdateReadinessReasons,
		D.CloudUpdateReadinessEvaluatedUtc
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

ALTER PROCEDURE [dbo].[GetDevicesGridPaged]
(
	@ActorID int,
	@FilterColumns nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@ItemID INT,
	@Deleted BIT,
	@WithInfo BIT,
	@OrganizationLocationId int,
    @SettingId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

IF CHARINDEX('Username',@SortColumn) > 0
BEGIN
	SET @SortColumn = 'U.' + @SortColumn
END

DECLARE @condition nvarchar(1000)
SET @condition = '(Info IS NOT NULL OR DeviceUserId IS NOT NULL) AND (@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR D.Deleted = @Deleted)AND (IT.ItemTypeID = 29)'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND ISNULL(OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+') ';

IF REPLACE(@FilterValue, '%', '') <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumns <> '' AND @FilterColumns IS NOT NULL
	    BEGIN
	        DECLARE @filterCondition varchar(200)
            SELECT @filterCondition = COALESCE(@filterCondition + ' OR ', '') + IIF(CHARINDEX('Username', value) > 0, 'U.' + value, value) + ' LIKE @FV' FROM STRING_SPLIT(@FilterColumns, ';') WHERE value NOT LIKE '%[^a-zA-Z0-9_.]%';
            SET @condition = @condition + ' AND (' + @filterCondition + ')'
        END
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FV OR CurrentUser LIKE @FV OR DeviceUser LIKE @FV OR FriendlyName LIKE @FV OR U.Username LIKE @FV)'
END

if @OrganizationLocationId = 0
BEGIN
	SET @condition = @condition + ' AND (OrganizationLocationId is NULL OR OrganizationLocationId = 0) '
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') '
END
IF @SettingId IS NOT NULL
BEGIN
    SET @condition = @condition + ' AND (@SettingId IS NULL OR @SettingId IS NOT NULL AND (SettingId IS NOT NULL AND SettingId=@SettingId OR SettingId IS NULL AND DeviceType IN (SELECT Type From WinAgentSettings WHERE Id=@SettingId))) '
END

IF @SortColumn IS NULL OR @SortColumn = '' OR @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
SET @SortColumn = 'Name ASC'

DECLARE @fromSql nvarchar(1200)
SET @fromSql = '
FROM Device D with (NOLOCK)
LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Type FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT JOIN UsersDecrypted eu ON D.ExclusionReasonUpdatedBy = eu.UserID
LEFT JOIN AzureDefenderMachineDeviceLastSeen defender ON defender.DeviceId = D.ID
'
DECLARE @sql nvarchar(MAX)
set @sql = '
SELECT COUNT(D.ID) ' + @fromSql + ' WHERE ' + @condition + '
DECLARE @Items AS TABLE
(
	ID int
);
WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, D.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows'

set @sql = @sql + '
SELECT
D.ID,
D.[Guid],
Name,
FriendlyName,
D.ItemID,
UserItemID,
LastHeartbeat,
DeviceUser,
DeviceUserId,
CurrentUser,
CurrentUserId,
U.Username,
P.PackageID,
Deleted,
ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
D.IsRemoteAd,
D.IoTName,
OrganizationLocationId,
Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '''') ELSE '''' END,
ds.AdSyncEnabled,
ds.VeeamEnabled,
ds.VeeamLastConnectResult,
ds.VeeamLastConnectMessage,
d.DeviceType,
d.SettingId,
Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
SI.ItemName as ''OrganizationName'',
ISNULL(S.SettingName, S1.SettingName) as SettingName,
D.IntuneCompliantStatus,
D.ExcludeFromIntuneCompliance,
D.ExclusionReason,
D.ExclusionReasonUpdatedBy,
D.ExclusionReasonUpdatedOn,
eu.FullName AS ExclusionReasonUpdatedByFullName,
D.IpGeolocationDataId,
defender.Id as MsDefenderId,
D.AzureAdMigrationStatus,
D.AzureAdMigrationStatusDescription,
D.PrimaryUserPrincipalName,
D.CloudUpdateReadiness,
D.CloudUpdateReadinessReasons,
D.CloudUpdateReadinessEvaluatedUtc
' +	@fromSql +'
JOIN @Items I ON I.ID = D.ID
ORDER BY ' + @SortColumn

exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FV nvarchar(128)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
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
	DI.DexReasons,
	DI.DateOfLastWindowsUpdate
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
");
        }


        public override void Down()
        {
        }
    }
}
