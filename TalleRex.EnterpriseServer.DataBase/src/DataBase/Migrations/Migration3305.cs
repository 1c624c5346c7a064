/*
 * Replaces GetDevicesGridPaged, which returns one page of devices of item type 29 plus the total
 * match count. After the package-rights check it builds a WHERE condition from the item, the
 * deleted flag, peer locations, the filter, the organization location and the setting. It then
 * runs one dynamic batch through sp_executesql: a COUNT over all matches, the IDs of the requested
 * page stored in a table variable, and the full device rows joined back to those IDs in sort
 * order. CloseCYNEDEXKey is called on both exit paths.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3305, "Resolve issue with query max length")]
    public class Migration3305 : Migration
    {
        public override void Up()
        {
            // A column name containing Username gets a "U." prefix so it resolves to the
            // UsersDecrypted alias. @ItemID 0 disables the item filter, and a NULL @Deleted
            // disables the deleted filter. @OrganizationLocationId 0 keeps unassigned devices
            // (NULL or 0), a positive value keeps that location, and anything else adds nothing. A
            // filter value without a column searches Name, CurrentUser, FriendlyName and Username.
            // With @SettingId set, a device matches when its SettingId equals it, or when it has
            // none and its DeviceType is that setting's Type. @sql is nvarchar(MAX) because it
            // holds @fromSql three times and @condition twice. Rows are numbered by the sort, so
            // @StartRow 20 and @MaximumRows 10 keep rows 21 to 30. SettingName comes from the
            // device's own setting, or else from the global one (ItemId NULL) for its type.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetDevicesGridPaged]
(
	@ActorID int,
	@FilterColumn nvarchar(50) = '',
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
	EXEC CloseCYNEDEXKey
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF CHARINDEX('Username',@FilterColumn) > 0
BEGIN
	SET @FilterColumn = 'U.' + @FilterColumn
END

IF CHARINDEX('Username',@SortColumn) > 0
BEGIN
	SET @SortColumn = 'U.' + @SortColumn
END

DECLARE @condition nvarchar(1000)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR D.Deleted = @Deleted)AND (IT.ItemTypeID = 29)'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND ISNULL(OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+') ';

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FV'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FV OR CurrentUser LIKE @FV OR FriendlyName LIKE @FV OR U.Username LIKE @FV)'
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

DECLARE @fromSql nvarchar(1200)
SET @fromSql = '
FROM Device D
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Type FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
LEFT JOIN UsersDecrypted eu ON D.ExclusionReasonUpdatedBy = eu.UserID '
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
[Guid],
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
D.IpGeolocationDataId
' +	@fromSql +'
JOIN @Items I ON I.ID = D.ID
ORDER BY ' + @SortColumn

exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FV nvarchar(128)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
");
        }

        public override void Down()
        {
        }
    }
}
