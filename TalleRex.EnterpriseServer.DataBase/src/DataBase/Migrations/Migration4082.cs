/*
 * Recreates the SwitchPackageService procedure, which moves a package from one service to another:
 * it deletes the package's @OldServiceID link in PackageServices and then inserts a @ServiceID
 * link. Down drops the procedure. The drop-if-exists guard lets Up run whether or not the
 * procedure is already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4082, "#11090: Website Migration - Switch customer to Destination Web Service")]
    public class Migration4082 : Migration
    {
        public override void Up()
        {
            // The caller passes the check if CheckActorPackageRights returns 1, if they own the
            // package, or if they are a peer user whose owner owns it. Otherwise the procedure
            // raises an error, calls CloseCYNEDEXKey and returns before touching PackageServices.
            // If no @OldServiceID link exists, the delete removes nothing and the insert still
            // runs. The QUOTED_IDENTIFIER OFF setting is stored with the procedure.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SwitchPackageService')
                DROP PROCEDURE [dbo].[SwitchPackageService]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER OFF
            GO

            CREATE PROCEDURE [dbo].[SwitchPackageService]
            (
	            @ActorID int,
	            @PackageID int,
	            @ServiceID int,
	            @OldServiceID int
            )
            AS
            EXEC OpenCYNEDEXKey;

            -- check rights
            DECLARE @UserID int
            SELECT @UserID = UserID 
            FROM Packages
            WHERE PackageID = @PackageID;

            IF NOT(dbo.CheckActorPackageRights(@ActorID, @PackageID) = 1
	            OR @UserID = @ActorID
	            OR EXISTS(SELECT UserID FROM Users WHERE UserID = @ActorID AND OwnerID = @UserID AND IsPeer = 1))
            BEGIN
	            RAISERROR('You are not allowed to access this package', 16, 1);
	            EXEC CloseCYNEDEXKey;
	            RETURN;
            END

            DELETE FROM [dbo].[PackageServices]
            WHERE PackageID = @PackageID
              AND ServiceID = @OldServiceID;

            INSERT INTO [dbo].[PackageServices]
            (
	            [PackageID],
	            [ServiceID]
            )
            VALUES (@PackageID, @ServiceID);

            EXEC CloseCYNEDEXKey;
            RETURN;
            GO
        ");
        }

        public override void Down()
        {
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SwitchPackageService')
                DROP PROCEDURE [dbo].[SwitchPackageService]
            GO
        ");
        }
    }
}
