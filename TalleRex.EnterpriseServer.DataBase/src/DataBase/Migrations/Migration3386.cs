/*
 * Replaces the admin-only IP address listing procedure. It builds a WHERE clause from the pool,
 * server and filter inputs and an ORDER BY from the sort input. It then runs one dynamic batch
 * that returns the total count and a page of addresses joined to their server, package, item,
 * owner and location. Non-admins are not rejected with an error; the condition simply matches no
 * rows for them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3386, "#9987: Blazor - Settings - IP Addresses")]
    public class Migration3386 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"ALTER PROCEDURE [dbo].[GetIPAddressesPaged]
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
                    DECLARE @FilterColumnName nvarchar(300)
                    SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
                    IF @FilterColumnName IS NULL
                        BEGIN
                            RAISERROR('Invalid filter column', 16, 1)
                            RETURN
                        END
                    SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FV'
                END
            ELSE
                SET @condition = @condition + '
			AND (ExternalIP LIKE @FV
			OR InternalIP LIKE @FV
			OR DefaultGateway LIKE @FV
			OR ServerName LIKE @FV
			OR ItemName LIKE @FV
			OR Username LIKE @FV)'
        END

    IF (@SortColumn IS NULL OR @SortColumn = '' OR @SortColumn = 'ExternalIP' OR @SortColumn = 'ExternalIP ASC')
        BEGIN
            SET @SortColumn = 'dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2)) ASC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1)) ASC'
        END
    ELSE IF (@SortColumn = 'ExternalIP DESC')
        BEGIN
            SET @SortColumn = 'dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 4)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 3)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 2)) DESC, dbo.GetHexToInt(PARSENAME(REPLACE(IP.ExternalIP, '':'', ''.''), 1)) DESC'
        END

    ELSE
        BEGIN
            DECLARE @SortDirection nvarchar(5) = ''
            SET @SortColumn = LTRIM(RTRIM(@SortColumn))
            IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
                BEGIN
                    SET @SortDirection = ' ASC'
                    SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
                END
            ELSE IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
                BEGIN
                    SET @SortDirection = ' DESC'
                    SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
                END
            SET @SortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
            IF @SortColumn IS NULL
                BEGIN
                    RAISERROR('Invalid sort column', 16, 1)
                    RETURN
                END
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
    LEFT JOIN dbo.OrganizationLocations L ON PA.LocationID = L.ID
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

    exec sp_executesql @sql, N'@IsAdmin bit, @PoolID int, @ServerID int, @StartRow int, @MaximumRows int, @FV nvarchar(50)',
         @IsAdmin, @PoolID, @ServerID, @StartRow, @MaximumRows, @FilterValue

END
GO");
        }

        /// <summary>
        /// Rolling back past 3386 runs no SQL, so the procedure keeps this definition.
        /// </summary>
        public override void Down()
        {
        }
    }
}
