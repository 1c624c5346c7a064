/*
 * Redefines DeletePackage so that a package's DomainRegistrarDomains rows are removed along with
 * its other dependent rows. Everything runs in one transaction after a rights check.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4269, "#11619: Delete DomainRegistrarDomain when delete Package")]
    public class Migration4269 : Migration
    {
        public override void Up()
        {
            // Subscriptions are detached rather than deleted: rows that point at the package or at
            // one of its addons have that reference set to null and ArchivedAt set to the current
            // time. Cache rows where the package is either the parent or the child are removed.
            // Every dependent table is cleared before the Packages row itself, with
            // DomainRegistrarDomains cleared before Domains.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeletePackage]
(
	@ActorID int,
	@PackageID int
)
AS
BEGIN
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
	END

	BEGIN TRAN
	
	UPDATE EcSubscriptions SET PackageAddonId = NULL, ArchivedAt=GetDate() WHERE PackageAddonId IN (SELECT PackageAddonID FROM PackageAddons WHERE PackageID = @PackageID);
	UPDATE EcSubscriptions SET PackageId = NULL, ArchivedAt=GetDate() WHERE PackageId = @PackageID;
	
	DELETE FROM PackagesTreeCache
	WHERE
		ParentPackageID = @PackageID OR
		PackageID = @PackageID
	
	DELETE FROM Comments
	WHERE ItemID = @PackageID AND ItemTypeID = 'PACKAGE'

	DELETE FROM PackagesDiskspace
	WHERE PackageID = @PackageID
	
	DELETE FROM PackagesBandwidth
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageSettings
	WHERE PackageID = @PackageID
	
	DELETE FROM DomainRegistrarDomains
	WHERE PackageId = @PackageID
	
	DELETE FROM Domains
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageIPAddresses
	WHERE PackageID = @PackageID
	
	DELETE FROM ServiceItems
	WHERE PackageID = @PackageID
	
	DELETE FROM GlobalDnsRecords
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageServices
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageQuotas
	WHERE PackageID = @PackageID
	
	DELETE FROM PackageResources
	WHERE PackageID = @PackageID

	DELETE FROM Packages
	WHERE PackageID = @PackageID

	COMMIT TRAN
END
");
        }

        public override void Down()
        {
        }
    }
}
