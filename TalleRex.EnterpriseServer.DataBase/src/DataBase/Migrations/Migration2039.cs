/*
 * Recreates ChangeUserUsername, which sets a user's Username once CanUpdateUserDetails allows the
 * actor and otherwise returns silently.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2039, "Update username for Users")]
    public class Migration2039 : Migration
    {
		public override void Up()
        {
			// The new name is taken as nvarchar(50), so a longer value passed in is cut to 50
			// characters before the update.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ChangeUserUsername')
DROP PROCEDURE ChangeUserUsername
GO


SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[ChangeUserUsername]
(
	@ActorID int,
	@UserID int,
	@Username nvarchar(50)
)
AS

IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
RETURN

UPDATE Users
SET Username = @Username
WHERE UserID = @UserID

RETURN
GO");
        }

        public override void Down()
        {
        }
    }
}
