/*
 * Adds a nullable IntuneLastSyncUtc datetime column to Device and returns it from the device read
 * paths. GetDevice and GetDeviceByGuid are dropped and recreated, GetDevicesGridPaged is altered,
 * and the DeviceFull view is altered. GO lines split the script into batches, which T-SQL needs
 * because CREATE PROCEDURE, ALTER PROCEDURE and ALTER VIEW must each start a batch. The column is
 * added first so it exists when the procedures that select it are compiled. DeviceFull is
 * re-altered because SQL Server fixes the column list behind a view's D.* when the view is
 * defined. Existing Device rows get NULL, since the column has no default.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs this after 4844 in version order and records 4845 once Up completes, so
    /// Up is not repeated on that database unless Down is run first.
    /// </summary>
    [Migration(4845, "#14951: Add Device.IntuneLastSyncUtc (real Intune check-in timestamp from Graph)")]
    public class Migration4845 : Migration
    {
        public override void Up()
        {
            // The column is added only when sys.columns shows it missing, and each procedure is
            // dropped only if it exists, so a repeat run does not fail. The S join takes the
            // device's own settings row when SettingId is set, and otherwise the row matching its
            // DeviceType and ItemID. S1 is the ItemId-NULL row of that type, and ISNULL prefers S
            // for SettingName. Info is decrypted only when @WithInfo is 1. GetDeviceByGuid skips
            // deleted devices and picks TOP 1, preferring rows with a SettingId, then the latest
            // heartbeat. @OrganizationLocationId 0 matches NULL or 0 locations, a positive value
            // matches exactly, and a negative value adds no location filter.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'IntuneLastSyncUtc')
BEGIN
    ALTER TABLE [dbo].[Device] ADD IntuneLastSyncUtc DATETIME NULL;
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
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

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
            SELECT @filterCondition = COALESCE(@filterCondition + ' OR ', '') + IIF(CHARINDEX('Username', value) > 0,
                '[U].' + QUOTENAME(PARSENAME(LTRIM(RTRIM(value)), 1)),
                ISNULL(QUOTENAME(PARSENAME(LTRIM(RTRIM(value)), 2)) + '.', '') + QUOTENAME(PARSENAME(LTRIM(RTRIM(value)), 1))) + ' LIKE @FV' FROM STRING_SPLIT(@FilterColumns, ';');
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

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @SortDirection nvarchar(5) = ''
DECLARE @SortName nvarchar(300) = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
END

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortName, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortName, 1)) + @SortDirection
IF @orderBy IS NULL
SET @orderBy = '[Name] ASC'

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row, D.ID '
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
D.CloudUpdateReadinessEvaluatedUtc,
D.IntuneLastSyncUtc
' +	@fromSql +'
JOIN @Items I ON I.ID = D.ID
ORDER BY ' + @orderBy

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

        /// <summary>
        /// Down does nothing. A rollback below 4845 leaves the column, the procedures and the view
        /// as Up left them. Because Up checks for the column and drops procedures before recreating
        /// them, applying Up again afterwards still succeeds.
        /// </summary>
        public override void Down()
        {
        }
    }
}
