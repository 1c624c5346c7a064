/*
 * Redefines the DeleteServiceItem stored procedure so that deleting a service item first clears or
 * removes every row that points at it, all inside one transaction.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3191, "ALTER PROCEDURE [dbo].[DeleteServiceItem]")]
    public class Migration3191 : Migration
    {
        public override void Up()
        {
            // Order matters here. Domains links, comments, properties, IP addresses, storage-space
            // folders and Azure backup rows are handled first, and the ServiceItems row is deleted
            // last, so no remaining row refers to the item when it goes. Domain pointers bound to
            // the item as a website are deleted outright, while other domains only lose their
            // link.
            base.Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteServiceItem]
(
	@ActorID int,
	@ItemID int
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

BEGIN TRAN

UPDATE Domains
SET ZoneItemID = NULL
WHERE ZoneItemID = @ItemID

DELETE FROM Domains
WHERE WebSiteID = @ItemID AND IsDomainPointer = 1

UPDATE Domains
SET WebSiteID = NULL
WHERE WebSiteID = @ItemID

UPDATE Domains
SET MailDomainID = NULL
WHERE MailDomainID = @ItemID

-- delete item comments
DELETE FROM Comments
WHERE ItemID = @ItemID AND ItemTypeID = 'SERVICE_ITEM'

-- delete item properties
DELETE FROM ServiceItemProperties
WHERE ItemID = @ItemID

-- delete external IP addresses
EXEC dbo.DeleteItemIPAddresses @ActorID, @ItemID

-- delete Storage Spaces
DELETE FROM [StorageSpaceFolders]
WHERE ItemId = @ItemID

DELETE FROM AzureBackupsProtectedItems
WHERE ItemId = @ItemID

-- delete item
DELETE FROM ServiceItems
WHERE ItemID = @ItemID

COMMIT TRAN

RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
