/*
 * Redefines the DeleteServiceItem procedure. It first looks up the item's package and checks the
 * actor's rights on it. Then, inside one transaction, it detaches or deletes rows tied to the
 * item, deletes the item and marks its Device rows Deleted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4917, "#16453: DeleteServiceItem - assign @PackageID so the permission check runs, and stop after it fails")]
    public class Migration4917 : Migration
    {
        public override void Up()
        {
            // RETURN after RAISERROR ends the procedure before BEGIN TRAN, so a denied caller
            // changes nothing. The DELETE of domain pointers by WebSiteID must come before the
            // update that sets WebSiteID to NULL. In the reverse order, the delete would match no
            // rows.
            Execute.Sql(@"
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
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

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

UPDATE Device SET Deleted=1 WHERE ItemID=@ItemID;

COMMIT TRAN

RETURN
GO
");
        }

        public override void Down()
        {
            // Forward-only.
        }
    }
}
