/*
 * Removes the location IP address feature from the database: the LocationIPAddresses table and its
 * stored procedures. Every drop sits behind an existence check against INFORMATION_SCHEMA or
 * sys.objects. Objects that are already gone are skipped, so the script runs on databases in
 * either state.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
    /// <summary>
    /// FluentMigrator runs Up for version 2200 once per database, in numeric order with the other
    /// migrations.
    /// </summary>
    [Migration(2200, "#1549: Remove Location IP address table and procedures")]
    public class Migration2200 : Migration
    {
        public override void Up()
        {
            // Inside the table block, the two foreign key constraints are dropped before the
            // table. Each procedure drop has its own GO batch and its own check on type 'P', so a
            // missing procedure does not stop the others from being dropped.
            Execute.Sql(@"IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'LocationIPAddresses')
                        BEGIN
	                        ALTER TABLE [dbo].[LocationIPAddresses] DROP CONSTRAINT [FK_LocationIPAddresses_OrganizationLocations]
                            ALTER TABLE [dbo].[LocationIPAddresses] DROP CONSTRAINT [FK_LocationIPAddresses_IPAddresses]
	                        DROP TABLE LocationIPAddresses 
                        END
                        GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AllocateLocationIPAddresses')
DROP PROCEDURE AllocateLocationIPAddresses
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeallocateLocationIPAddress')
DROP PROCEDURE [dbo].[DeallocateLocationIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetLocationUnallottedIPAddresses')
/****** Object:  StoredProcedure [dbo].[GetLocationUnallottedIPAddresses]   ******/
DROP PROCEDURE [dbo].[GetLocationUnallottedIPAddresses]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddress')
	DROP PROCEDURE [dbo].[GetLocationIPAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddresses')
	DROP PROCEDURE [dbo].[GetLocationIPAddresses]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressesCount')
	DROP PROCEDURE [dbo].[GetLocationIPAddressesCount]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressByAddress')
	DROP PROCEDURE [dbo].[GetLocationIPAddressByAddress]
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
