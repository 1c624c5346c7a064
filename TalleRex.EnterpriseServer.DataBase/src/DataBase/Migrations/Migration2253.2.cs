/*
 * Replaces the SQL Server stored procedure GetLocationsIPAddresses with a version that pages
 * package IP address assignments and also returns the organization item name. Up drops any
 * existing procedure and creates it again. The procedure builds a WHERE clause and sort text,
 * checks the column names, and runs them through sp_executesql. It returns first a total count,
 * then one page of rows with IP, package, user, location and organization fields.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Version 2253 places this migration among the others, and the runner records that number once
    /// the migration has been applied.
    /// </summary>
    [Migration(2253, "#1935. Location Ip Address - global grid issues. Added return of org name")]
    public class Migration2253 : Migration
    {
        /// <summary>
        /// GO lines split the script into batches, because CREATE PROCEDURE must begin its own
        /// batch in SQL Server. Dropping the procedure first lets the create succeed when it
        /// already exists.
        /// </summary>
        public override void Up()
        {
            // Zero for PackageID, OrgID, PoolID or LocationID turns off that filter, and Recursive
            // 1 matches any package that CheckPackageParent accepts under PackageID. Filter and
            // sort column names are joined into the SQL text, so either is rejected if it holds
            // anything but letters, digits, underscore or dot. For the sort, a trailing ASC or
            // DESC is cut first, so 'IP.ExternalIP DESC' is checked as 'IP.ExternalIP'. An empty
            // filter column searches seven columns at once. Rows StartRow+1 through
            // StartRow+MaximumRows are kept, so 20 and 10 give rows 21 to 30.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationsIPAddresses')
DROP PROCEDURE GetLocationsIPAddresses
GO

/****** Object:  StoredProcedure [dbo].[GetLocationsIPAddresses]    Script Date: 6/15/2020 7:06:49 PM ******/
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
	@SortColumn nvarchar(50),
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

IF @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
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

IF @SortColumn IS NULL OR @SortColumn = '' OR @SortColumn = 'ServerName'
SET @SortColumn = 'IP.ExternalIP ASC'

DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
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
        /// Rolling back runs no SQL, so the procedure keeps the form that Up created.
        /// </summary>
        public override void Down()
        {
        }

    }
}
