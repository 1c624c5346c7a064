/*
 * Replaces the location external-IP schema with a link table between locations and IP addresses,
 * plus the procedures that work on it. Up runs one T-SQL script. It first drops the
 * LocationExternalIPAddresses table, removing its foreign key beforehand, and drops each procedure
 * named after it. It then creates LocationIPAddresses, which ties OrganizationLocations rows to
 * IPAddresses rows, and recreates the procedures that allocate, release, list, count and look up
 * those links. Drops are guarded by existence checks and the table creation by a non-existence
 * check, so the script tolerates objects that are already present or missing. Rows in the dropped
 * table are not copied into the new one.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in order of this version number. The runner records the
    /// version once Up succeeds, so the script is not applied again to the same database; the text
    /// is only a description.
    /// </summary>
    [Migration(2193, "#1549: Modifications to Add/Edit Location IP address")]
    public class Migration2193 : Migration
    {
        /// <summary>
        /// Each row of the new table is one allocation. LocationAddressID is its identity key, and
        /// AddressID must name an existing IPAddresses row. LocationID cascades on delete, so
        /// removing a location removes its links. AllocateLocationIPAddresses takes XML such as
        /// &lt;items&gt;&lt;item id="5"/&gt;&lt;item id="9"/&gt;&lt;/items&gt;, and OPENXML flag 1
        /// reads the id attributes. It first deletes any links for addresses 5 and 9, whatever
        /// their location, then inserts (LocationID, 5) and (LocationID, 9), leaving each of those
        /// addresses under one location. GetLocationUnallottedIPAddresses lists the addresses in
        /// the pool that have no link row at all.
        /// </summary>
        public override void Up()
        {
            // GetLocationIPAddresses builds dynamic SQL. Filter and sort column text is spliced in
            // only after LIKE patterns reject any character other than letters, digits, underscore
            // and dot (sort also allows comma and space). Values travel as sp_executesql
            // parameters. It returns two result sets: the matching count, then one page. With
            // @StartRow 20 and @MaximumRows 10, sorted rows 21 to 30 come back. An empty filter
            // value adds no filter. A value with an empty column searches ExternalIP,
            // DefaultGateway and LocationName. The GO lines split batches, since CREATE PROCEDURE
            // must begin its own batch.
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



IF @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter column.', 16, 1)
	RETURN
END

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
BEGIN
	RAISERROR('Invalid sort column.', 16, 1)
	RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = '
LA.LocationID = @LocationID
AND IP.PoolID = @PoolID
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + '
			AND (ExternalIP LIKE @FilterValue
			OR DefaultGateway LIKE @FilterValue
			OR LocationName LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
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

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
