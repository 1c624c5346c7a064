/*
 * Replaces the DeleteUser stored procedure so that removing an account also removes the peer users
 * it owns, along with its comments, add-on hosting plans, SSL certificates and asset log rows,
 * before the user row itself. All of these deletes run in one transaction.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator applies migrations in ascending version order and records each applied version,
/// so 4049 runs once, after every lower version.
/// </summary>
[Migration(4049, "#11118 [Peers] Unable to Remove Peer User")]
public class Migration4049 : Migration
{
	// language=SQL
	private const string Sql = @"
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
RAISERROR('You are not allowed to delete this account', 16, 1);

BEGIN TRY
	BEGIN TRAN

	-- delete user's comments
	DELETE FROM Comments
	WHERE ItemID = @UserID AND ItemTypeID = 'USER'

	--delete reseller addon
	DELETE FROM HostingPlans WHERE UserID = @UserID AND IsAddon = 'True'

	-- delete user's peers
	DELETE FROM Users
	WHERE IsPeer = 1 AND OwnerID = @UserID

	-- delete user's SSLCertificates
	DELETE FROM SSLCertificates
	WHERE UserID = @UserID

	-- delete user's AssetsLog
	DELETE FROM AssetsLog
	WHERE UserId = @UserID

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
";

	public override void Up()
	{
		// The GO lines split the script into batches, because CREATE PROCEDURE must open its own
		// batch. An error in the TRY block rolls back every delete and is raised again with its
		// line appended, for example 'X Error Line: 14'.
		Execute.Sql(Sql);
	}

	public override void Down()
	{
		// Down throws, so the database cannot be rolled back below 4049.
		throw new NotSupportedException();
	}
}
