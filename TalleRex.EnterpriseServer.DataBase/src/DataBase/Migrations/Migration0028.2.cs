/*
 * Recreates GetDevicesGridPaged so that it lists only devices whose service item type is the
 * hosted Organization type, and adds each item's name to the output as OrganizationName.
 * Filtering, sorting and paging still go through one dynamic query run by sp_executesql, with the
 * CYNEDEX key opened for decryption and closed again. The migration cannot be reversed.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(28, "GetDevicesGridPaged added organization name")]
	public class Migration0028 : Migration
	{
		public override void Up()
		{
			// The type check sits in the base @condition, so it restricts the count, the row
			// numbering and the returned page alike. The doubled single quotes keep the type name
			// as a literal inside the built SQL. A filter column such as 'U.Username' becomes
			// '[U].[Username] LIKE @FilterValue'. With no filter column, the value is matched
			// against Name or Username. A positive @OrganizationLocationId is written into the
			// text as an integer, so 5 adds 'OrganizationLocationId = 5'. The built statement is
			// also printed as a message before it runs.
			this.Execute.Sql(@"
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
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)AND (IT.TypeName = ''TalleRex.Providers.HostedSolution.Organization, TalleRex.Providers.Base'')'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL
		BEGIN
			EXEC CloseCYNEDEXKey
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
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

DECLARE @OrderBy nvarchar(300)
DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF @SortColumn LIKE '% DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF @SortColumn LIKE '% ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @OrderBy IS NULL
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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') as Row, D.ID '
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
	ORDER BY ' + @OrderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}

}
