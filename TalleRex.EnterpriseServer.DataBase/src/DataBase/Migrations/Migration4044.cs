/*
 * Recreates DeleteUser so it also deletes the peer users owned by the user being deleted.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4044, "#11118 [Peers] Unable to Remove Peer User")]
    public class Migration4044 : Migration
    {
        public override void Up()
        {
            // The rights check runs before the transaction and returns after raising a severity 16
            // error, so nothing is deleted. Inside the transaction, comments, addon plans, peers
            // linked through OwnerID and SSL certificates are deleted before the Users row. Any
            // error rolls back every delete and is raised again, keeping its severity and state
            // and adding its line number to the message.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteUser')
DROP PROCEDURE [dbo].[DeleteUser]
GO

CREATE PROCEDURE [dbo].[DeleteUser]
(
	@ActorID int,
	@UserID int
)
AS

-- check actor rights
IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to delete this account', 16, 1);
RETURN
END

BEGIN TRY
	BEGIN TRAN

	-- delete user comments
	DELETE FROM Comments
	WHERE ItemID = @UserID AND ItemTypeID = 'USER'

	--delete reseller addon
	DELETE FROM HostingPlans WHERE UserID = @UserID AND IsAddon = 'True'

	-- delete user peers
	DELETE FROM Users
	WHERE IsPeer = 1 AND OwnerID = @UserID

	-- delete user SSLCertificates
	DELETE FROM SSLCertificates
	WHERE UserID = @UserID

	-- delete user
	DELETE FROM Users
	WHERE UserID = @UserID

	COMMIT TRAN
END TRY
BEGIN CATCH
	ROLLBACK TRANSACTION

	DECLARE @ErrorMessage NVARCHAR(4000);
	DECLARE @ErrorSeverity INT;
	DECLARE @ErrorState INT;
	SELECT
	 @ErrorMessage = ERROR_MESSAGE() + N' Error Line: ' + CAST(ERROR_LINE() as nvarchar(10)),
	 @ErrorSeverity = ERROR_SEVERITY(),
	 @ErrorState = ERROR_STATE();
	RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);
END CATCH;
RETURN
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
