/*
 * Replaces the GetDevicesGridPaged stored procedure with a version that also returns the joined
 * service item's name as OrganizationName. The procedure validates the filter and sort column
 * names and builds a WHERE clause from the item, deleted, filter and organization location
 * arguments. It then runs one dynamic batch through sp_executesql that returns two result sets:
 * the total matching count, then one page of device rows in the requested order. Encrypted fields
 * are decrypted between OpenCYNEDEXKey and CloseCYNEDEXKey, and both exits after the key is opened
 * close it again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(28, "GetDevicesGridPaged added organization name")]
public class Migration0028 : Migration
{
    public override void Up()
    {
        // The filter column is checked before the key is opened, so its error path returns without
        // closing anything, while the sort check comes later and closes the key before raising. A
        // filter value with no filter column matches Name or Username. A sort value such as 'Name
        // DESC' is trimmed and stripped of its direction, leaving 'Name' to check, and an empty
        // one becomes 'Name ASC'. An @OrganizationLocationId of 0 matches rows with NULL or 0, a
        // positive one matches exactly, and a negative one adds no filter. With @StartRow 20 and
        // @MaximumRows 10 the page holds rows 21 to 30.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesGridPaged')
DROP PROCEDURE GetDevicesGridPaged
GO
CREATE PROCEDURE [dbo].[GetDevicesGridPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@ItemID INT,
	@Deleted BIT,
	@WithInfo BIT,
	@OrganizationLocationId int 
)
AS
BEGIN
IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)AND (IT.TypeName = ''TalleRex.Providers.HostedSolution.Organization, TalleRex.Providers.Base'')'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue OR Username LIKE @FilterValue)'
END

if @OrganizationLocationId = 0
BEGIN		
	SET @condition = @condition + ' AND (OrganizationLocationId is NULL OR OrganizationLocationId = 0) ' 
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') ' 
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @SortField nvarchar(50)
SET @SortField = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortField, 4)) = ' ASC'
	SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 4))
ELSE IF UPPER(RIGHT(@SortField, 5)) = ' DESC'
	SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 5))

IF @SortField = '' OR @SortField LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Device D with (NOLOCK)
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI with (NOLOCK) on SI.ItemID = D.ItemID
INNER JOIN Packages AS P with (NOLOCK) ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U with (NOLOCK) ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID '


DECLARE @sql nvarchar(3500)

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
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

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
	SI.ItemName as ''OrganizationName''
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@FilterValue nvarchar(50), @WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int',
@FilterValue, @WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows

EXEC CloseCYNEDEXKey
END
GO
");
    }

    public override void Down()
    {
    }
}
