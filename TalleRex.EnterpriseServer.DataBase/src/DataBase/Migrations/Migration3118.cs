/*
 * Replaces two SQL Server paging procedures, GetDeviceLocalUsers and GetLocationsIPAddresses. Up
 * runs one script that drops any existing copy of each procedure and creates it again, with GO
 * lines separating the batches because CREATE PROCEDURE must start its own batch. Each procedure
 * builds its WHERE and ORDER BY clauses as text and runs the result through sp_executesql, while
 * the filter and paging values travel as parameters. Each returns two result sets: first the count
 * of all matching rows, then only the rows that ROW_NUMBER places between StartRow+1 and
 * StartRow+MaximumRows. When the filter value is set but the filter column is empty, LIKE is tried
 * against several text columns at once, and ISNULL makes NULL columns compare as empty strings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator orders migrations by this version number and runs Up for each migration not
	/// yet recorded in its version table, then records 3118; the text after the number is only a
	/// description. Because the script drops each procedure before creating it, running it where
	/// the procedures already exist replaces them rather than failing.
	/// </summary>
	[Migration(3118, "#3283: Locations IP Addresses and Device Local Users pages  broken after implementation of  search All option.")]
	public class Migration3118 : Migration
	{
		/// <summary>
		/// GetDeviceLocalUsers normalizes the sort text: it trims it, splits off a trailing ASC or
		/// DESC, removes a leading u. and any brackets, and keeps the field only if COL_LENGTH
		/// finds it on dbo.DeviceLocalUser, else Name; so '[FullName] desc' becomes u.[FullName]
		/// DESC and 'Bogus' becomes u.[Name] ASC. GetLocationsIPAddresses instead clears a
		/// ServerName filter and raises 'Invalid sort column' when the name holds anything but
		/// letters, digits, underscore or dot. For an empty, ServerName or ExternalIP sort it
		/// orders by the four PARSENAME parts of ExternalIP, with colons read as dots, each passed
		/// through dbo.GetHexToInt.
		/// </summary>
		public override void Up()
		{
			//proc
			Execute.Sql(
@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalUsers')
DROP PROCEDURE [dbo].[GetDeviceLocalUsers]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalUsers]
(
	@DeviceId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(300),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN
	DECLARE @condition nvarchar(700)
	SET @condition = 'u.DeviceId = @DeviceId'

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		BEGIN
			SET @FilterColumn = 'u.' + QUOTENAME(@FilterColumn)
			SET @condition = @condition + ' AND ' + ' ISNULL('+@FilterColumn+','''')' + ' LIKE @FilterValue'
		END
		ELSE
			SET @condition = @condition + '
				AND (ISNULL(u.Name,'''') LIKE @FilterValue
				OR ISNULL(u.Caption,'''') LIKE @FilterValue
				OR ISNULL(u.Description,'''') LIKE @FilterValue
				OR ISNULL(u.Domain,'''') LIKE @FilterValue
				OR ISNULL(u.FullName,'''') LIKE @FilterValue
				OR ISNULL(u.Status,'''') LIKE @FilterValue)'
	END

	IF (@SortColumn IS NULL OR @SortColumn = '')
	BEGIN
		SET @SortColumn = 'u.Name ASC'
	END

	DECLARE @sortField nvarchar(300)
	DECLARE @sortDirection nvarchar(10)
	SET @SortColumn = LTRIM(RTRIM(@SortColumn))
	SET @sortDirection = 'ASC'
	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @sortDirection = 'DESC'
		SET @sortField = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
		SET @sortField = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	ELSE
		SET @sortField = @SortColumn

	IF LOWER(LEFT(@sortField, 2)) = 'u.'
		SET @sortField = SUBSTRING(@sortField, 3, 300)
	SET @sortField = REPLACE(REPLACE(@sortField, '[', ''), ']', '')

	IF COL_LENGTH('dbo.DeviceLocalUser', @sortField) IS NULL
		SET @sortField = 'Name'

	SET @SortColumn = 'u.' + QUOTENAME(@sortField) + ' ' + @sortDirection

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM [dbo].[DeviceLocalUser] u'

	DECLARE @sql nvarchar(3500)

	set @sql = '
	SELECT COUNT(u.ID) ' + @fromSql + ' WHERE ' + @condition + '

	DECLARE @Items AS TABLE
	(
		ID uniqueidentifier
	);

	WITH TempItems AS (
		SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, U.ID '
		+ @fromSql + ' WHERE ' + @condition + '
	)

	INSERT INTO @Items
	SELECT ID FROM TempItems
	WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

	SELECT 
		  u.[Id]
		  ,u.[DeviceId]
		  ,u.[Name]
		  ,u.[AccountType]
		  ,u.[Caption]
		  ,u.[Description]
		  ,u.[Disabled]
		  ,u.[Domain]
		  ,u.[FullName]
		  ,u.[InstallDate]
		  ,u.[Lockout]
		  ,u.[PasswordChangeable]
		  ,u.[PasswordExpires]
		  ,u.[PasswordRequired]
		  ,u.[PasswordExpired]
		  ,u.[LastLogin]
		  ,u.[LastPasswordSet]
		  ,u.[SID]
		  ,u.[Status]
		  ,u.[LastUpdate]
	' +	@fromSql +'
		JOIN @Items I ON I.ID = U.ID
		ORDER BY ' + @SortColumn

	exec sp_executesql @sql, N'@DeviceId int, @FilterColumn nvarchar(50), @FilterValue nvarchar(50), @SortColumn nvarchar(300), @StartRow int, @MaximumRows int',
	@DeviceId, @FilterColumn, @FilterValue, @SortColumn, @StartRow, @MaximumRows
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationsIPAddresses')
DROP PROCEDURE [dbo].[GetLocationsIPAddresses]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationsIPAddresses]
(
	@PackageID int,
	@OrgID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(300),
	@StartRow int,
	@MaximumRows int,
	@PoolID int = 0,
	@LocationID int = 0,
	@Recursive bit = 0
)
AS
BEGIN

DECLARE @condition nvarchar(700)
SET @condition = '
((@Recursive = 0 AND (@PackageID = 0 OR @PackageID <> 0 AND PA.PackageID = @PackageID))
OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, PA.PackageID) = 1))
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@OrgID = 0 OR @OrgID <> 0 AND PA.OrgID = @OrgID)
AND (@LocationID = 0 OR @LocationID <> 0 AND PA.LocationID = @LocationID)
'
IF @FilterColumn = 'ServerName'
BEGIN
	SET @FilterColumn = ''
	SET @FilterValue = ''
END

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ' ISNULL('+QUOTENAME(@FilterColumn)+','''')' + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + '
			AND (ISNULL(ExternalIP,'''') LIKE @FilterValue
			OR ISNULL(InternalIP,'''') LIKE @FilterValue
			OR ISNULL(DefaultGateway,'''') LIKE @FilterValue
			OR ISNULL(ItemName,'''') LIKE @FilterValue
			OR ISNULL(SubnetMask,'''') LIKE @FilterValue
			OR ISNULL(LocationName,'''') LIKE @FilterValue
			OR ISNULL(Username,'''') LIKE @FilterValue)'
END

DECLARE @SortName nvarchar(300) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

IF (@SortColumn IS NULL OR @SortColumn = '' OR @SortColumn = 'ServerName' OR @SortColumn = 'ExternalIP' OR @SortColumn = 'ExternalIP ASC')
BEGIN
	SET @SortColumn = 'dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1)) ASC'
END
ELSE IF (@SortColumn = 'ExternalIP DESC')
BEGIN 
	SET @SortColumn = 'dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1)) DESC'
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(PA.PackageAddressID)
FROM dbo.PackageIPAddresses PA
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN dbo.OrganizationLocations L ON PA.LocationID = L.ID
LEFT JOIN ServiceItems SI ON PA.OrgID = SI.ItemID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	PackageAddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		PA.PackageAddressID
	FROM dbo.PackageIPAddresses PA
	INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
	INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	INNER JOIN dbo.Users U ON U.UserID = P.UserID
	LEFT JOIN dbo.OrganizationLocations L ON PA.LocationID = L.ID
	LEFT JOIN ServiceItems SI ON PA.OrgID = SI.ItemID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT PackageAddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	PA.PackageAddressID,
	PA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,
	PA.OrgID AS [ItemId],
	SI.ItemName,
	PA.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	PA.IsPrimary,

	PA.LocationID,
	L.LocationName
FROM @Addresses AS TA
INNER JOIN dbo.PackageIPAddresses AS PA ON TA.PackageAddressID = PA.PackageAddressID
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN dbo.OrganizationLocations L ON PA.LocationID = L.ID
LEFT JOIN ServiceItems SI ON PA.OrgID = SI.ItemID
'

print @sql

exec sp_executesql @sql, N'@PackageID int, @OrgID int, @StartRow int, @MaximumRows int, @Recursive bit, @PoolID int, @LocationID int, @FilterValue nvarchar(50)',
@PackageID, @OrgID, @StartRow, @MaximumRows, @Recursive, @PoolID, @LocationID, @FilterValue

END
GO");
		}

		/// <summary>
		/// Down is empty, so rolling back version 3118 leaves both procedures as Up created them.
		/// </summary>
		public override void Down()
		{
		}
	}
}
