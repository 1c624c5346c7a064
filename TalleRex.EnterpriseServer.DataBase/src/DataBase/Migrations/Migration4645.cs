/*
 * Redefines the DeleteUser procedure so it removes all hosting plans the user owns, not only addon
 * plans. Down puts back the version that deletes only plans with IsAddon = 'True'. The two
 * versions are otherwise the same.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4645, "[#T95] Fix DeleteUser FK constraint error — delete all HostingPlans for user, not just addons")]
    public class Migration4645 : Migration
    {
        public override void Up()
        {
            // After the rights check, which returns 0 without deleting anything, the procedure
            // deletes comments, plans, peer users owned by the user and then the user row, all
            // inside one transaction. Each DELETE is followed by an @@ERROR check that rolls back
            // and returns -1. Plans are removed before the user row, so rows keyed to that UserID
            // are gone by the time the user is deleted.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteUser]
(
    @ActorID int,
    @UserID int
)
AS

-- check actor rights
IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
RETURN

BEGIN TRAN
-- delete user comments
DELETE FROM Comments
WHERE ItemID = @UserID AND ItemTypeID = 'USER'

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

-- delete all hosting plans owned by this user (addons and non-addons)
DELETE FROM HostingPlans WHERE UserID = @UserID

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

-- delete user peers
DELETE FROM Users
WHERE IsPeer = 1 AND OwnerID = @UserID

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

-- delete user
DELETE FROM Users
WHERE UserID = @UserID

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

COMMIT TRAN

RETURN
");
        }

        public override void Down()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[DeleteUser]
(
    @ActorID int,
    @UserID int
)
AS

-- check actor rights
IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
RETURN

BEGIN TRAN
-- delete user comments
DELETE FROM Comments
WHERE ItemID = @UserID AND ItemTypeID = 'USER'

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

--delete reseller addon
DELETE FROM HostingPlans WHERE UserID = @UserID AND IsAddon = 'True'

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

-- delete user peers
DELETE FROM Users
WHERE IsPeer = 1 AND OwnerID = @UserID

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

-- delete user
DELETE FROM Users
WHERE UserID = @UserID

IF (@@ERROR <> 0)
    BEGIN
        ROLLBACK TRANSACTION
        RETURN -1
    END

COMMIT TRAN

RETURN
");
        }
    }
}
