/*
 * Recreates GetDevicesPaged, which returns one page of devices as two result sets: first the total
 * count of matching devices, then the rows of the requested page. It builds the WHERE and ORDER BY
 * text from the filter and sort arguments and runs that text through sp_executesql, which passes
 * the values in as parameters.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3060, "#2275. Geolocation - Agent. Fixed problem with nolock")]
	public class Migration3060: Migration
    {
		public override void Up()
		{
			// Column names are joined into the SQL text itself, not passed as parameters, so the
			// LIKE patterns reject any name with characters other than letters, digits, underscore
			// and dot, plus comma and space for the sort. An empty filter column searches Name, an
			// empty sort becomes Name ASC, and an @ItemID of 0 or a NULL @Deleted turns that
			// condition off. With @StartRow 20 and @MaximumRows 10, rows 21 through 30 come back.
			// Info is an empty string unless @WithInfo is 1.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesPaged')
DROP PROCEDURE [dbo].[GetDevicesPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetDevicesPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@ItemID INT,
	@Deleted BIT,
	@WithInfo BIT
)
AS
BEGIN
IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%' OR @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
BEGIN
	RAISERROR('Invalid filter or sort column.', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Device D
JOIN DeviceSettingsView DS ON DS.Id=D.Id
JOIN DeviceItemView DI ON DI.Id=D.Id 
LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID '


DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(D.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int,
	RowNum int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, D.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID, Row FROM TempItems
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
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '''') ELSE '''' END,
	DS.AdSyncEnabled,
	DS.VeeamEnabled,
	DS.VeeamLastConnectResult,
	DS.VeeamLastConnectMessage,
	D.DeviceType,
	D.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
	D.UpdateInProcess,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	u.FullName AS ExclusionReasonUpdatedByFullName
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY I.RowNum'

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO");
		}

		public override void Down() { }
	}
}
