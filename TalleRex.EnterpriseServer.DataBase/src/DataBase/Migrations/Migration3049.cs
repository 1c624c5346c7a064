/*
 * A FluentMigrator migration that drops and recreates two paged IP-address stored procedures,
 * GetLocationsIPAddresses and GetIPAddressesPaged. Each procedure checks its column names and
 * builds its WHERE and ORDER BY text as strings. It runs the result through sp_executesql and
 * returns two result sets: the total count of matching rows, then the rows of one page. The main
 * change is the default ExternalIP sort, which now orders addresses by each dotted part as a
 * number, not by the text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so this script runs once per database after every migration with a lower number.
    /// </summary>
    [Migration(3049, "#2607. IP Addresses - Fix for sort IP addresses numerically instead text as it is not sorting in right order.")]
    public class Migration3049 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationsIPAddresses')
DROP PROCEDURE [dbo].[GetLocationsIPAddresses]
GO

/****** Object:  StoredProcedure [dbo].[GetLocationsIPAddresses]    Script Date: 12/1/2020 1:00:55 PM ******/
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

DECLARE @SortName nvarchar(300) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	RETURN
END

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
		SET @condition = @condition + ' AND ' + ' ISNULL('+@FilterColumn+','''')' + ' LIKE @FilterValue'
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

IF (@SortColumn IS NULL OR @SortColumn = '' OR @SortColumn = 'ServerName' OR @SortColumn = 'ExternalIP' OR @SortColumn = 'ExternalIP ASC')
BEGIN
	SET @SortColumn = 'CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1) AS INT) ASC'
END
ELSE IF (@SortColumn = 'ExternalIP DESC')
BEGIN 
	SET @SortColumn = 'CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1) AS INT) DESC'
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
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetIPAddressesPaged')
DROP PROCEDURE [dbo].[GetIPAddressesPaged]
GO

/****** Object:  StoredProcedure [dbo].[GetIPAddressesPaged]    Script Date: 11/30/2020 3:20:04 PM ******/
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetIPAddressesPaged]	
(
	@ActorID int,
	@PoolID int,
	@ServerID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(300),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

DECLARE @SortName nvarchar(300) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	RETURN
END


DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)


DECLARE @condition nvarchar(700)
SET @condition = '
@IsAdmin = 1
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@ServerID = 0 OR @ServerID <> 0 AND IP.ServerID = @ServerID)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + '
			AND (ExternalIP LIKE @FilterValue
			OR InternalIP LIKE @FilterValue
			OR DefaultGateway LIKE @FilterValue
			OR ServerName LIKE @FilterValue
			OR ItemName LIKE @FilterValue
			OR Username LIKE @FilterValue)'
END

IF (@SortColumn IS NULL OR @SortColumn = '' OR @SortColumn = 'ExternalIP' OR @SortColumn = 'ExternalIP ASC')
BEGIN
	SET @SortColumn = 'CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2) AS INT) ASC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1) AS INT) ASC'
END
ELSE IF (@SortColumn = 'ExternalIP DESC')
BEGIN 
	SET @SortColumn = 'CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2) AS INT) DESC, CAST(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1) AS INT) DESC'
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(IP.AddressID)
FROM dbo.IPAddresses AS IP
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users U ON P.UserID = U.UserID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	AddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		IP.AddressID
	FROM dbo.IPAddresses AS IP
	LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
	LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
	LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
	LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	LEFT JOIN dbo.Users U ON U.UserID = P.UserID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT AddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	IP.AddressID,
	IP.PoolID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,

	IP.ServerID,
	S.ServerName,

	PA.ItemID,
	SI.ItemName,

	PA.PackageID,
	P.PackageName,

	P.UserID,
	U.Username,

	PA.LocationID,
	L.LocationName
FROM @Addresses AS TA
INNER JOIN dbo.IPAddresses AS IP ON TA.AddressID = IP.AddressID
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN dbo.OrganizationLocations L ON PA.LocationID = L.ID
'

exec sp_executesql @sql, N'@IsAdmin bit, @PoolID int, @ServerID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@IsAdmin, @PoolID, @ServerID, @StartRow, @MaximumRows, @FilterValue

END
GO");
        }

        /// <summary>
        /// Down is empty, so rolling back this migration leaves both procedures in the form Up
        /// created.
        /// </summary>
        public override void Down()
        {
        }
    }
}
