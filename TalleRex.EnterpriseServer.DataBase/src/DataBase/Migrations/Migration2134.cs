/*
 * Adds an integer IntuneCompliantStatus column to Device and recreates three device-reading stored
 * procedures so that each returns it. The column is added only when sys.columns shows it missing.
 * It is NOT NULL with default 0, so existing devices read 0. GetDevicesGridPaged builds a
 * filtered, paged query as dynamic SQL, while GetDevice and GetDeviceByGuid fetch one device by ID
 * or by GUID. All three decrypt ApiKey, Info and Settings between OpenCYNEDEXKey and
 * CloseCYNEDEXKey.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2134, "#1218 Devices Intune")]
public class Migration2134 : Migration
{
    public override void Down()
    {
    }

    public override void Up()
    {
        // GetDevicesGridPaged appends filters to @condition. @FilterValue is matched with LIKE as
        // given, against @FilterColumn or, when no column is given, against Name and Username. An
        // @OrganizationLocationId of 0 keeps devices whose location is NULL or 0, a positive value
        // keeps that location, and any other value adds no filter. The generated SQL returns the
        // match count first, then the page. ROW_NUMBER over @SortColumn (Name ASC when empty)
        // keeps rows StartRow+1 to StartRow+MaximumRows, so StartRow 20 with MaximumRows 10 yields
        // rows 21 to 30.
        Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='Device' AND COLS.name='IntuneCompliantStatus')
BEGIN
	ALTER TABLE [dbo].Device ADD [IntuneCompliantStatus] int NOT NULL DEFAULT(0);
END
GO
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
IF @SettingId IS NOT NULL
BEGIN 
    SET @condition = @condition + ' AND (@SettingId IS NULL OR @SettingId IS NOT NULL AND (SettingId IS NOT NULL AND SettingId=@SettingId OR SettingId IS NULL AND DeviceType IN (SELECT Type From WinAgentSettings WHERE Id=@SettingId))) ' 
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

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
	SI.ItemName as ''OrganizationName'',
	ISNULL(S.SettingName, S1.SettingName) as SettingName,
    D.IntuneCompliantStatus
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
	DROP PROCEDURE GetDevice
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
	[Guid],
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
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '') ELSE '' END,
	DS.AdSyncEnabled,
	DS.VeeamEnabled,
	OrganizationLocationId,
	DS.VeeamLastConnectResult,
	DS.VeeamLastConnectMessage,
	D.DeviceType,
	D.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
	D.UpdateInProcess,
	D.IntuneCompliantStatus
FROM Device D with (NOLOCK)
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceByGuid')
DROP PROCEDURE GetDeviceByGuid
GO
CREATE PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT
D.ID,
[Guid],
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
Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '') ELSE '' END,
OrganizationLocationId,
D.DeviceType,
D.SettingId,
Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
D.IntuneCompliantStatus
FROM Device D with (NOLOCK)
JOIN DeviceItemView DI ON DI.ID=D.ID
where Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
GO
");
    }
}
