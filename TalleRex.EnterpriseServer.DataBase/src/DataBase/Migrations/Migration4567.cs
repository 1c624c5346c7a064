/*
 * Replaces the scalar function CheckIsUserAdmin by dropping it if it exists and then creating it
 * again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4567, "#12535: Unable to Add TalleRex Server in Portal on Fresh Installation")]
    public class Migration4567 : Migration
    {
        public override void Up()
        {
            // The function returns 1 for @UserID -1, or for a user with RoleID 1 whose OwnerId is
            // NULL or 1, and returns 0 otherwise. The GO puts CREATE FUNCTION in its own batch, as
            // T-SQL requires.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserAdmin')
DROP FUNCTION [dbo].[CheckIsUserAdmin]
GO

CREATE FUNCTION [dbo].[CheckIsUserAdmin]
(
	@UserID int
)
RETURNS bit
AS
BEGIN

    IF @UserID = -1
    RETURN 1

    IF EXISTS (SELECT UserID FROM Users
    WHERE UserID = @UserID AND RoleID = 1 AND (OwnerId is null or OwnerId = 1))
    RETURN 1

    RETURN 0
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
