/*
 * Drops and recreates GetDevicesGridPaged, which returns one sorted page of devices on
 * organization service items, preceded by a result set with the total match count. The filter and
 * sort texts become a WHERE and an ORDER BY, which are combined with a shared FROM clause into one
 * batch run by sp_executesql, with the values passed as parameters. ROW_NUMBER picks the page,
 * whose IDs go into a table variable and are joined back to fetch the full columns.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// Runs under version 2073; like every migration in this set, its Down throws, so a rollback
	/// cannot pass it.
	/// </summary>
	[Migration(2073, "#966 DevicesGrid: sql timout, memory leaks")]
	public class Migration2073 : Migration
	{

		/// <summary>
		/// The setting name comes from S first: either the device's own setting or, when it has
		/// none, a setting of its DeviceType with the same ItemID. When S finds nothing, ISNULL
		/// falls back to S1, which is any setting of that type with a NULL ItemId. Settings is
		/// decrypted, and the stored text is returned when decryption yields NULL.
		/// </summary>
		public override void Up()
		{
			// sp_executesql runs after OpenCYNEDEXKey and before CloseCYNEDEXKey, so the decrypt
			// functions in the final select are called between that pair. Inside the outer
			// literal, '''' becomes '' in the generated SQL, an empty string, which is what Info
			// holds when @WithInfo is not 1. Column names for filtering and sorting go through
			// PARSENAME and QUOTENAME part by part, so 'U.Username' becomes [U].[Username]. The
			// count uses the same FROM and condition as the page, so it covers the matching rows
			// on every page.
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
	@OrganizationLocationId int,
    @SettingId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(1000)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)AND (IT.TypeName = ''TalleRex.Providers.HostedSolution.Organization, TalleRex.Providers.Base'')'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 3)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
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
IF @SettingId IS NOT NULL
BEGIN 
    SET @condition = @condition + ' AND (@SettingId IS NULL OR @SettingId IS NOT NULL AND (SettingId IS NOT NULL AND SettingId=@SettingId OR SettingId IS NULL AND DeviceType IN (SELECT Type From WinAgentSettings WHERE Id=@SettingId))) ' 
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = RTRIM(LTRIM(@SortColumn))
IF RIGHT(@SortColumn, 5) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF RIGHT(@SortColumn, 4) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @OrderBy nvarchar(400)
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 3)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(1200)
SET @fromSql = '
FROM Device D with (NOLOCK)
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI with (NOLOCK) on SI.ItemID = D.ItemID
INNER JOIN Packages AS P with (NOLOCK) ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U with (NOLOCK) ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID '


DECLARE @sql nvarchar(4000)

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
	SI.ItemName as ''OrganizationName'',
	ISNULL(S.SettingName, S1.SettingName) as SettingName
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @OrderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
		}

		/// <summary>
		/// Down is unsupported; FluentMigrator calls it on rollback and gets NotSupportedException.
		/// </summary>
		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
