/*
 * Replaces the stored procedure GetIPAddressesPaged so that each page of IP addresses also carries
 * the LocationID and LocationName of a linked location, read through left joins on
 * LocationIPAddresses and OrganizationLocations. The procedure returns two result sets from one
 * dynamically built query: first the count of matching addresses, then the requested page of
 * address rows. Rows appear only for an admin caller, and optional pool, server and text filters
 * narrow them further.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so 2194 runs after lower-numbered migrations and before 2195.
    /// </summary>
    [Migration(2194, "#1549: Add Column for Location")]
    public class Migration2194 : Migration
    {

        public override void Up()
        {
            // Add Column for Location
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
ALTER PROCEDURE [dbo].[GetIPAddressesPaged]	
(
	@ActorID int,
	@PoolID int,
	@ServerID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN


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
	BEGIN
		DECLARE @filterColumnName nvarchar(300)
		SET @filterColumnName = QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF PARSENAME(@FilterColumn, 2) IS NOT NULL
			SET @filterColumnName = QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.' + @filterColumnName
		IF @filterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column.', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @filterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + '
			AND (ExternalIP LIKE @FilterValue
			OR InternalIP LIKE @FilterValue
			OR DefaultGateway LIKE @FilterValue
			OR ServerName LIKE @FilterValue
			OR ItemName LIKE @FilterValue
			OR Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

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
SET @orderBy = QUOTENAME(PARSENAME(@SortColumn, 1))
IF PARSENAME(@SortColumn, 2) IS NOT NULL
	SET @orderBy = QUOTENAME(PARSENAME(@SortColumn, 2)) + '.' + @orderBy
IF @orderBy IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column.', 16, 1)
	RETURN
END
SET @orderBy = @orderBy + @sortDirection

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row,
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

	LA.LocationID,
	L.LocationName
FROM @Addresses AS TA
INNER JOIN dbo.IPAddresses AS IP ON TA.AddressID = IP.AddressID
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN dbo.LocationIPAddresses LA ON IP.AddressID = LA.AddressID
LEFT JOIN dbo.OrganizationLocations L ON LA.LocationID = L.ID
'

exec sp_executesql @sql, N'@IsAdmin bit, @PoolID int, @ServerID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@IsAdmin, @PoolID, @ServerID, @StartRow, @MaximumRows, @FilterValue

END
GO");
        }
        /// <summary>
        /// Down makes no changes, so rolling back below 2194 leaves the altered procedure and its
        /// location columns in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
