/*
 * Adds a nullable IpGeolocationDataId column to Device and reinstalls the stored procedures that
 * read devices and that store and read IP geolocation rows. Up passes one SQL script to
 * FluentMigrator. Each procedure is dropped if present and created again, and the column is added
 * only when it is missing, so the script can run over an existing schema. The four device readers
 * return IpGeolocationDataId as their last column, and UpdateDeviceIpGeolocationDataId writes it.
 * UpdateIpGeolocationData upserts a row keyed by external IP and returns its Id, and
 * GetIpGeolocationDataByIds reads rows back for a list of Ids. Down always throws.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;
    using FluentMigrator;
    using TalleRex.EnterpriseServer.Code;

    /// <summary>
    /// FluentMigrator runs migrations in ascending version order and records each applied version,
    /// so version 3063 runs once, after the lower-numbered migrations. The text is only a
    /// description.
    /// </summary>
    [Migration(3063, "#2759. Devices Global Map - Optimization")]
    public class Migration3063 : Migration
    {
        public override void Up()
        {
            // The column is added before the procedures because SQL Server resolves the columns of
            // an existing table when a procedure is created. UpdateIpGeolocationData looks up the
            // newest row for @ExternalIp by WhoisLastRefreshedDate, then UpdatedDate. If none
            // exists, it inserts one with CreatedDate set to now and UpdatedDate NULL, returning
            // SCOPE_IDENTITY in @Id. Otherwise it updates the rows with that IP, keeping ItemId
            // and CreatedDate, and @Id stays the found Id. GetIpGeolocationDataByIds splits @Ids
            // on commas and TRY_CASTs each piece, so '5,x,7' yields 5, NULL and 7 and returns only
            // rows 5 and 7, without FullJson.
            Execute.Sql(@"--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IpGeolocationDataId' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device]
	ADD IpGeolocationDataId INT NULL
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
DROP PROCEDURE [dbo].[GetDevice]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	D.IntuneCompliantStatus,
	ISNULL(S.SettingName, S1.SettingName) as SettingName,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	u.FullName AS ExclusionReasonUpdatedByFullName,
	D.IpGeolocationDataId
FROM Device D
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceByGuid')
DROP PROCEDURE [dbo].[GetDeviceByGuid]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
		D.IntuneCompliantStatus,
		ISNULL(S.SettingName, S1.SettingName) as SettingName,
		D.ExcludeFromIntuneCompliance,
		D.ExclusionReason,
		D.ExclusionReasonUpdatedBy,
		D.ExclusionReasonUpdatedOn,
		u.FullName AS ExclusionReasonUpdatedByFullName,
		D.IpGeolocationDataId
	FROM Device D
	JOIN DeviceItemView DI ON DI.ID=D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
	where Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesGridPaged')
DROP PROCEDURE [dbo].[GetDevicesGridPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 2)) + '.', '') + QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue OR U.Username LIKE @FilterValue)'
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

DECLARE @sortDirection nvarchar(5)
SET @sortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @sortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @sortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @sortDirection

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
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
LEFT JOIN UsersDecrypted eu with (NOLOCK) ON D.ExclusionReasonUpdatedBy = eu.UserID '


DECLARE @sql nvarchar(4000)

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
    D.IntuneCompliantStatus,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	eu.FullName AS ExclusionReasonUpdatedByFullName,
	D.IpGeolocationDataId
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @orderBy

exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesPaged')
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
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 2)) + '.', '') + QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @sortDirection nvarchar(5)
SET @sortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @sortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @sortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @sortDirection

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
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row, D.ID '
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
	u.FullName AS ExclusionReasonUpdatedByFullName,
	D.IpGeolocationDataId
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @orderBy

exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceIpGeolocationDataId')
DROP PROCEDURE [dbo].[UpdateDeviceIpGeolocationDataId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateDeviceIpGeolocationDataId]
(
	@DeviceId int,
	@IpGeolocationDataId int
)
AS
BEGIN
	UPDATE [dbo].[Device]
	SET IpGeolocationDataId = @IpGeolocationDataId
	WHERE Id = @DeviceId
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateIpGeolocationData')
DROP PROCEDURE [dbo].[UpdateIpGeolocationData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateIpGeolocationData]
(
	@ItemId int,
    @ExternalIp varchar(50),
    @LocationCountry varchar(512),
    @LocationRegion varchar(512),
    @LocationCity varchar(512),
    @LocationLatitude float,
    @LocationLongitude float,
    @LocationPostalCode varchar(512),
    @LocationTimezone varchar(512),
    @LocationGeonameId varchar(512),
    @Domains nvarchar(max),
    @AsAsn varchar(512),
    @AsName varchar(512),
    @AsRoute varchar(512),
    @AsDomain varchar(512),
    @AsType varchar(512),
    @Isp varchar(512),
    @ConnectionType varchar(512),
    @ProxyEnabled bit,
    @VpnEnabled bit,
    @TorEnabled bit,
    @FullJson nvarchar(max),
    @WhoisLastRefreshedDate datetime,
	@Id INT OUTPUT
)
AS
BEGIN
	SET @Id = (SELECT TOP 1 Id FROM [dbo].[IpGeolocationData] WHERE [ExternalIp] = @ExternalIp ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC)

	IF (@Id IS NULL)
	BEGIN
		INSERT INTO [dbo].[IpGeolocationData]
           ([ItemId]
           ,[ExternalIp]
           ,[LocationCountry]
           ,[LocationRegion]
           ,[LocationCity]
           ,[LocationLatitude]
           ,[LocationLongitude]
           ,[LocationPostalCode]
           ,[LocationTimezone]
           ,[LocationGeonameId]
           ,[Domains]
           ,[AsAsn]
           ,[AsName]
           ,[AsRoute]
           ,[AsDomain]
           ,[AsType]
           ,[Isp]
           ,[ConnectionType]
           ,[ProxyEnabled]
           ,[VpnEnabled]
           ,[TorEnabled]
           ,[FullJson]
           ,[WhoisLastRefreshedDate]
           ,[CreatedDate]
           ,[UpdatedDate])
		VALUES
           (@ItemId,
			@ExternalIp,
			@LocationCountry,
			@LocationRegion,
			@LocationCity,
			@LocationLatitude,
			@LocationLongitude,
			@LocationPostalCode,
			@LocationTimezone,
			@LocationGeonameId,
			@Domains,
			@AsAsn,
			@AsName,
			@AsRoute,
			@AsDomain,
			@AsType,
			@Isp,
			@ConnectionType,
			@ProxyEnabled,
			@VpnEnabled,
			@TorEnabled,
			@FullJson,
			@WhoisLastRefreshedDate,
			GETDATE(),
			NULL)

		SET @ID = SCOPE_IDENTITY()
	END
	ELSE
	BEGIN
		UPDATE [dbo].[IpGeolocationData]
		SET 
            [LocationCountry] = @LocationCountry
           ,[LocationRegion] = @LocationRegion
           ,[LocationCity] = @LocationCity
           ,[LocationLatitude] = @LocationLatitude
           ,[LocationLongitude] = @LocationLongitude
           ,[LocationPostalCode] = @LocationPostalCode
           ,[LocationTimezone] = @LocationTimezone
           ,[LocationGeonameId] = @LocationGeonameId
           ,[Domains] = @Domains
           ,[AsAsn] = @AsAsn
           ,[AsName] = @AsName
           ,[AsRoute] = @AsRoute
           ,[AsDomain] = @AsDomain
           ,[AsType] = @AsType
           ,[Isp] = @Isp
           ,[ConnectionType] = @ConnectionType
           ,[ProxyEnabled] = @ProxyEnabled
           ,[VpnEnabled] = @VpnEnabled
           ,[TorEnabled] = @TorEnabled
           ,[FullJson] = @FullJson
           ,[WhoisLastRefreshedDate] = @WhoisLastRefreshedDate
           ,[UpdatedDate] = GETDATE()
		WHERE [ExternalIp] = @ExternalIp
	END
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetIpGeolocationDataByIds')
DROP PROCEDURE [dbo].[GetIpGeolocationDataByIds]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetIpGeolocationDataByIds]	
(
	@Ids nvarchar(max)
)
AS
BEGIN

DECLARE @sql nvarchar(max)

set @sql = '
		SELECT DISTINCT
		[Id]
		,[ItemId]
		,[ExternalIp]
		,[LocationCountry]
		,[LocationRegion]
		,[LocationCity]
		,[LocationLatitude]
		,[LocationLongitude]
		,[LocationPostalCode]
		,[LocationTimezone]
		,[LocationGeonameId]
		,[Domains]
		,[AsAsn]
		,[AsName]
		,[AsRoute]
		,[AsDomain]
		,[AsType]
		,[Isp]
		,[ConnectionType]
		,[ProxyEnabled]
		,[VpnEnabled]
		,[TorEnabled]
		,[WhoisLastRefreshedDate]
		,[CreatedDate]
		,[UpdatedDate]
	FROM [dbo].[IpGeolocationData]
	WHERE [Id] IN (SELECT TRY_CAST([value] AS int) FROM STRING_SPLIT(@Ids, '',''))
	ORDER BY [WhoisLastRefreshedDate] DESC, [UpdatedDate] DESC'

exec sp_executesql @sql, N'@Ids nvarchar(max)', @Ids

END
GO
")
;
        }

        /// <summary>
        /// Down throws NotSupportedException, so FluentMigrator cannot roll this migration back,
        /// and any rollback that reaches version 3063 stops with that exception.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
