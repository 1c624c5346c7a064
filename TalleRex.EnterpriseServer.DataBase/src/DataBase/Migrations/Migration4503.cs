/*
 * Marks every device whose service item no longer exists as deleted, then redefines
 * DeleteServiceItem so that deleting an item also marks that item's devices as deleted. The
 * procedure checks the actor's rights on the package and then clears the item's references and
 * dependent rows, all inside one transaction, before it deletes the ServiceItems row.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4503L, "#13340: Split GetDeviceByGuid into several small methods - 3")]
    public class Migration4503 : Migration
    {

        /// <summary>
        /// If the rights check fails, RAISERROR with severity 16 and RETURN end the procedure
        /// before the transaction begins, so nothing changes. Domain pointers on the item's website
        /// are deleted, and its other domain links are set to NULL.
        /// </summary>
        public override void Up()
        {
            // Devices whose service item is already gone are first marked deleted, so the data
            // matches what DeleteServiceItem now does.
            Execute.Sql(@"  
UPDATE Device SET Deleted=1 where Deleted = 0 ANd ItemID NOT IN (SELECT ItemID FROM ServiceItems)
GO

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
GO");
        }

        /// <summary>
        /// Down is empty; devices marked deleted stay that way.
        /// </summary>
        public override void Down()
        {
        }


    }
}
