/*
 * Runs one SQL Server script that removes the older table of external addresses per location,
 * along with its procedures. It then adds the LocationIPAddresses link table, which joins
 * OrganizationLocations to IPAddresses. Deleting a location removes its links through the
 * cascading foreign key. The foreign key to IPAddresses has no cascade, so an address that still
 * has links cannot be deleted. The recreated procedures allocate and release links, list the
 * addresses in a pool that no location holds, fetch one link by key or by external address, count
 * links, and return a filtered, sorted page. Each CREATE PROCEDURE follows a GO because SQL Server
 * requires it to begin its own batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Replaces the per-location address table with a link table between OrganizationLocations and
    /// IPAddresses, and recreates the procedures that allocate, release, fetch and page those
    /// links. Every drop and create is guarded by an existence check, so running the script against
    /// a partly upgraded database only adds what is absent.
    /// </summary>
    [Migration(2193, "#1549: Modifications to Add/Edit Location IP address")]
    public class Migration2193 : Migration
    {

        public override void Up()
        {
            // Modifications to Add/Edit Location IP address
            Execute.Sql(@"IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'LocationExternalIPAddresses')
                        BEGIN
	                        ALTER TABLE [dbo].[LocationExternalIPAddresses] DROP CONSTRAINT [FK_LocationExternalIPAddresses_OrganizationLocations]
	                        DROP TABLE LocationExternalIPAddresses  
                        END
                        GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddLocationExternalIPAddress')
	DROP PROCEDURE [dbo].[AddLocationExternalIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteLocationExternalIPAddress')
	DROP PROCEDURE [dbo].[DeleteLocationExternalIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateLocationExternalIPAddress')
	DROP PROCEDURE [dbo].[UpdateLocationExternalIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationExternalIPAddressesPaged')
	DROP PROCEDURE [dbo].[GetLocationExternalIPAddressesPaged]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationExternalIPAddress')
	DROP PROCEDURE [dbo].[GetLocationExternalIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationExternalIPAddresses')
	DROP PROCEDURE [dbo].[GetLocationExternalIPAddresses]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationExternalIPAddressesPaged')
	DROP PROCEDURE [dbo].[GetLocationExternalIPAddressesPaged]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationExternalIPAddressByAddress')
    DROP PROCEDURE [dbo].[GetLocationExternalIPAddressByAddress]
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'LocationIPAddresses')
BEGIN
    /****** Object:  Table [dbo].[LocationIPAddresses]    ******/
    CREATE TABLE [dbo].[LocationIPAddresses](
	    [LocationAddressID] [int] IDENTITY(1,1) NOT NULL,
	    [LocationID] [int] NOT NULL,
	    [AddressID] [int] NOT NULL,
        CONSTRAINT [PK_LocationIPAddresses] PRIMARY KEY CLUSTERED 
    (
	    [LocationAddressID] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]

    ALTER TABLE [dbo].[LocationIPAddresses]  WITH CHECK ADD  CONSTRAINT [FK_LocationIPAddresses_IPAddresses] FOREIGN KEY([AddressID])
    REFERENCES [dbo].[IPAddresses] ([AddressID])

    ALTER TABLE [dbo].[LocationIPAddresses] CHECK CONSTRAINT [FK_LocationIPAddresses_IPAddresses]

    ALTER TABLE [dbo].[LocationIPAddresses]  WITH CHECK ADD  CONSTRAINT [FK_LocationIPAddresses_OrganizationLocations] FOREIGN KEY([LocationID])
    REFERENCES [dbo].[OrganizationLocations] ([ID])
    ON DELETE CASCADE

    ALTER TABLE [dbo].[LocationIPAddresses] CHECK CONSTRAINT [FK_LocationIPAddresses_OrganizationLocations]
    
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AllocateLocationIPAddresses')
DROP PROCEDURE AllocateLocationIPAddresses
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[AllocateLocationIPAddresses]
(
	@LocationID int,
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	
	DELETE FROM LocationIPAddresses
	FROM LocationIPAddresses AS LIP
	INNER JOIN OPENXML(@idoc, '/items/item', 1) WITH 
	(
		AddressID int '@id'
	) as PV ON LIP.AddressID = PV.AddressID


	
	INSERT INTO dbo.LocationIPAddresses
	(		
		LocationID,
		AddressID	
	)
	SELECT		
		@LocationID,
		AddressID

	FROM OPENXML(@idoc, '/items/item', 1) WITH 
	(
		AddressID int '@id'
	) as PV

	
	exec sp_xml_removedocument @idoc

END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeallocateLocationIPAddress')
DROP PROCEDURE [dbo].[DeallocateLocationIPAddress]
GO

/****** Object:  StoredProcedure [dbo].[DeallocateLocationIPAddress]    ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[DeallocateLocationIPAddress]
	@LocationAddressID int
AS
BEGIN

	SET NOCOUNT ON;

	DELETE FROM dbo.LocationIPAddresses
	WHERE LocationAddressID = @LocationAddressID

END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetLocationUnallottedIPAddresses')
/****** Object:  StoredProcedure [dbo].[GetLocationUnallottedIPAddresses]   ******/
DROP PROCEDURE [dbo].[GetLocationUnallottedIPAddresses]
GO

/****** Object:  StoredProcedure [dbo].[GetLocationUnallottedIPAddresses]    ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetLocationUnallottedIPAddresses]
(
	@LocationID int,
	@PoolID int = 6
)
AS
BEGIN
	SELECT
		IP.AddressID,
		IP.ExternalIP,
		IP.InternalIP,
		IP.ServerID,
		IP.PoolID,
		IP.SubnetMask,
		IP.DefaultGateway
	FROM dbo.IPAddresses AS IP
	WHERE
		IP.AddressID NOT IN (SELECT LIP.AddressID FROM dbo.LocationIPAddresses AS LIP)
		AND IP.PoolID = @PoolID
	ORDER BY IP.DefaultGateway, IP.ExternalIP
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddress')
	DROP PROCEDURE [dbo].[GetLocationIPAddress]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationIPAddress]
(
	@LocationAddressID int
)
AS

BEGIN

	SELECT
		LA.LocationAddressID,
		LA.AddressID,
		LA.LocationId,
        OL.LocationName,
		IP.ExternalIP,
		IP.InternalIP,
		IP.SubnetMask,
		IP.DefaultGateway,
		IP.Comments
	FROM dbo.LocationIPAddresses AS LA
	INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
	INNER JOIN dbo.OrganizationLocations AS OL ON LA.LocationId = OL.ID
	WHERE LA.LocationAddressID = @LocationAddressID

END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddresses')
	DROP PROCEDURE [dbo].[GetLocationIPAddresses]
GO

/****** Object:  StoredProcedure [dbo].[GetLocationIPAddresses]    Script Date: 2/3/2020 8:21:23 PM ******/
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationIPAddresses]
(
	@LocationID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@PoolID int = 6
)
AS
BEGIN



DECLARE @condition nvarchar(700)
SET @condition = '
LA.LocationID = @LocationID
AND IP.PoolID = @PoolID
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
			OR DefaultGateway LIKE @FilterValue
			OR LocationName LIKE @FilterValue)'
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
SELECT COUNT(LA.LocationAddressID)
FROM dbo.LocationIPAddresses LA
INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
INNER JOIN dbo.OrganizationLocations L ON LA.LocationID = L.ID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	LocationAddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row,
		LA.LocationAddressID
	FROM dbo.LocationIPAddresses LA
	INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
	INNER JOIN dbo.OrganizationLocations L ON LA.LocationID = L.ID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT LocationAddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	LA.LocationAddressID,
	LA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	LA.LocationID,
	L.LocationName
FROM @Addresses AS TA
INNER JOIN dbo.LocationIPAddresses AS LA ON TA.LocationAddressID = LA.LocationAddressID
INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
INNER JOIN dbo.OrganizationLocations L ON LA.LocationID = L.ID
'

print @sql

exec sp_executesql @sql, N'@LocationID int, @StartRow int, @MaximumRows int, @PoolID int, @FilterValue nvarchar(50)',
@LocationID, @StartRow, @MaximumRows, @PoolID, @FilterValue

END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressesCount')
	DROP PROCEDURE [dbo].[GetLocationIPAddressesCount]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationIPAddressesCount]
(
	@LocationID int,
	@PoolID int = 6
)
AS
BEGIN

SELECT 
	COUNT(LA.LocationAddressID)
FROM 
	dbo.LocationIPAddresses LA
INNER JOIN 
	dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
INNER JOIN 
	dbo.OrganizationLocations L ON LA.LocationID = L.ID
WHERE
	IP.PoolID = @PoolID
    AND L.ID = @LocationID
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressByAddress')
	DROP PROCEDURE [dbo].[GetLocationIPAddressByAddress]
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetLocationIPAddressByAddress]
(
	@IPAddress varchar(24)
)
AS
BEGIN
	
	SELECT * 
	FROM LocationExternalIPAddresses 
	WHERE IPAddress = @IPAddress

    SELECT TOP 1
		LA.LocationAddressID,
		LA.AddressID,
		LA.LocationId,
        OL.LocationName,
		IP.ExternalIP,
		IP.InternalIP,
		IP.SubnetMask,
		IP.DefaultGateway,
		IP.Comments
	FROM dbo.LocationIPAddresses AS LA
	INNER JOIN dbo.IPAddresses AS IP ON LA.AddressID = IP.AddressID
	INNER JOIN dbo.OrganizationLocations AS OL ON LA.LocationId = OL.ID
	WHERE IP.ExternalIP = @IPAddress
END
GO");
        }
        /// <summary>
        /// Left empty, so rolling back does not restore the dropped table or its procedures.
        /// </summary>
        public override void Down()
        {
        }
    }
}
