/*
 * Extends package IP address assignments with an optional organization location, and updates the
 * stored procedures that read and write those assignments. One FluentMigrator migration runs a
 * single T-SQL script in order. The script first adds the LocationID column and its cascading
 * foreign key. It then alters the paged listing and count procedures, recreates the allocation
 * procedure with a location parameter, and creates a lookup from an external IP to its location.
 * The procedures share one convention: a filter argument of 0 turns that filter off, so a
 * LocationID of 0 lists assignments at every location. Rolling back is not possible.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
     /// <summary>
     /// Adds a nullable LocationID to PackageIPAddresses and rewrites the IP address procedures to
     /// carry it. Runs after no explicit dependency check, so OrganizationLocations must already
     /// exist for the foreign key to be created.
     /// </summary>
     [Migration(2199, "#1549: Add Column for Location to PackageIPAddresses")]
    public class Migration2199 : Migration
    {
        /// <summary>
        /// The column is added before the procedures because GetPackageIPAddressesCount and
        /// GetLocationByIPAddress name PA.LocationID directly, and SQL Server resolves the columns
        /// of an existing table when a procedure is created. The IF NOT EXISTS probe on sys.columns
        /// skips the column step when LocationID is already there, so a rerun repeats only the
        /// procedure steps. ON DELETE CASCADE means that deleting an OrganizationLocations row
        /// removes every PackageIPAddresses row pointing at it rather than clearing the column.
        /// GetLocationByIPAddress inner-joins OrganizationLocations, so an assignment with no
        /// LocationID returns no row, and it returns one row per matching assignment.
        /// </summary>
        public override void Up()
        {
            // GO splits the script into batches, because ALTER and CREATE PROCEDURE must start a
            // batch. Both paged procedures splice @FilterColumn and @SortColumn into dynamic SQL.
            // PATINDEX rejects any character outside letters, digits, underscore and dot, and
            // allows comma and space only for sorting, as in 'IP.ExternalIP ASC'. Each returns the
            // total count, then the page whose Row lies between @StartRow + 1 and @StartRow +
            // @MaximumRows: 20 and 10 give rows 21 to 30. GetIPAddressesPaged matches no rows
            // unless the actor is an admin. AllocatePackageIPAddresses deletes each listed
            // address's assignment before inserting, so addresses move rather than duplicate.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'LocationID' AND [object_id] = OBJECT_ID(N'PackageIPAddresses'))
BEGIN
	ALTER TABLE [dbo].PackageIPAddresses ADD LocationID int NULL;
    ALTER TABLE [dbo].[PackageIPAddresses] WITH CHECK ADD CONSTRAINT [FK_PackageIPAddresses_OrganizationLocations] FOREIGN KEY([LocationID])
    REFERENCES [dbo].[OrganizationLocations] ([ID])
    ON DELETE CASCADE
    ALTER TABLE [dbo].[PackageIPAddresses] CHECK CONSTRAINT [FK_PackageIPAddresses_OrganizationLocations]
END
GO

SET ANSI_NULLS ON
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


IF PATINDEX('%[^0-9a-zA-Z_.]%', @FilterColumn) > 0
	OR PATINDEX('%[^0-9a-zA-Z_., ]%', @SortColumn) > 0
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

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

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
GO
DROP PROCEDURE [dbo].[AllocatePackageIPAddresses]
GO

/****** Object:  StoredProcedure [dbo].[AllocatePackageIPAddresses]    Script Date: 2/10/2020 5:48:36 PM ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AllocatePackageIPAddresses]
(
	@PackageID int,
	@LocationID int = NULL,
	@OrgID int,
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	
	DELETE FROM PackageIPAddresses
	FROM PackageIPAddresses AS PIP
	INNER JOIN OPENXML(@idoc, '/items/item', 1) WITH 
	(
		AddressID int '@id'
	) as PV ON PIP.AddressID = PV.AddressID


	
	INSERT INTO dbo.PackageIPAddresses
	(		
		PackageID,
		OrgID,
		LocationID,	
		AddressID
	)
	SELECT		
		@PackageID,
		@OrgID,
		@LocationID,
		AddressID

	FROM OPENXML(@idoc, '/items/item', 1) WITH 
	(
		AddressID int '@id'
	) as PV

	
	exec sp_xml_removedocument @idoc

END
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
ALTER PROCEDURE [dbo].[GetPackageIPAddresses]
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

IF PATINDEX('%[^0-9a-zA-Z_.]%', @FilterColumn) > 0
	OR PATINDEX('%[^0-9a-zA-Z_., ]%', @SortColumn) > 0
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	RETURN
END



DECLARE @condition nvarchar(700)
SET @condition = '
((@Recursive = 0 AND PA.PackageID = @PackageID)
OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, PA.PackageID) = 1))
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@OrgID = 0 OR @OrgID <> 0 AND PA.OrgID = @OrgID)
AND (@LocationID = 0 OR @LocationID <> 0 AND PA.LocationID = @LocationID)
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
			OR ItemName LIKE @FilterValue
			OR Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(PA.PackageAddressID)
FROM dbo.PackageIPAddresses PA
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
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
	LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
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
	PA.ItemID,
	SI.ItemName,
	PA.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	PA.IsPrimary
FROM @Addresses AS TA
INNER JOIN dbo.PackageIPAddresses AS PA ON TA.PackageAddressID = PA.PackageAddressID
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
'

print @sql

exec sp_executesql @sql, N'@PackageID int, @OrgID int, @StartRow int, @MaximumRows int, @Recursive bit, @PoolID int, @LocationID int, @FilterValue nvarchar(50)',
@PackageID, @OrgID, @StartRow, @MaximumRows, @Recursive, @PoolID, @LocationID, @FilterValue

END
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
ALTER PROCEDURE [dbo].[GetPackageIPAddressesCount]
(
	@PackageID int,
	@OrgID int,
	@PoolID int = 0,
	@LocationID int = 0
)
AS
BEGIN

SELECT 
	COUNT(PA.PackageAddressID)
FROM 
	dbo.PackageIPAddresses PA
INNER JOIN 
	dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN 
	dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN 
	dbo.Users U ON U.UserID = P.UserID
LEFT JOIN 
	ServiceItems SI ON PA.ItemID = SI.ItemID
WHERE
	PA.PackageID = @PackageID
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@OrgID = 0 OR @OrgID <> 0 AND PA.OrgID = @OrgID)
AND (@LocationID = 0 OR @LocationID <> 0 AND PA.LocationID = @LocationID)

END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationByIPAddress')
	DROP PROCEDURE [dbo].[GetLocationByIPAddress]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationByIPAddress]
(
	@IPAddress varchar(50)
)
AS
BEGIN
	SELECT
		PA.LocationId
	FROM dbo.PackageIPAddresses AS PA
	INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
	INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	INNER JOIN dbo.Users U ON U.UserID = P.UserID
	INNER JOIN dbo.OrganizationLocations AS L ON PA.LocationId = L.ID
	WHERE IP.ExternalIP = @IPAddress
END
GO");
        }

        /// <summary>
        /// Rolling back is not supported; calling Down always throws.
        /// </summary>
        public override void Down()
        {
            // Nothing is reversed here: the LocationID column, its foreign key and the rewritten
            // procedures all remain in place. Any rollback that reaches version 2199 stops at this
            // exception.
            throw new NotImplementedException();
        }
    }
}
