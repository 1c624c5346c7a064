/*
 * Removes the per-location IP address allocation data: it drops the two foreign key constraints on
 * LocationIPAddresses and then the table, followed by seven stored procedures. Each drop is
 * guarded by an existence check against INFORMATION_SCHEMA.TABLES or sys.objects, so objects that
 * are already gone are skipped rather than causing a failure.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(2200, "#1549: Remove Location IP address table and procedures")]
    public class Migration2200 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The GO lines split the script into separate batches. The block comment between one
            // IF and its DROP is ignored by the parser, so that DROP is still conditional.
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

        /// <summary>
        /// Runs no statements, so migrating down past this version leaves the dropped objects
        /// absent.
        /// </summary>
        public override void Down()
        {
        }
    }
}
