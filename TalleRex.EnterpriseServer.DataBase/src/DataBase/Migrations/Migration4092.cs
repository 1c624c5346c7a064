/*
 * Redefines the SQL function CheckIsUserDocumentationAuthorizerPeer. It decides whether an actor
 * is a documentation authorizer peer for a user by checking that user, then each owner up the
 * Users.OwnerID chain, and it stops at the first match or at a user with no owner.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4092, "Documentation access issue")]
    public class Migration4092 : Migration
    {
        public override void Up()
        {
            // Dropping before creating lets this run whether or not the function exists, and any
            // UserID below 1 returns 0 at once. Example: user 5 has no setting and is owned by
            // user 2, whose DocumentationAuthorizerPeer value is '7,9'. The loop moves on to user
            // 2 and returns 1 for actor 9 if GetStringValues yields '9' from that value.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserDocumentationAuthorizerPeer')
DROP FUNCTION [dbo].[CheckIsUserDocumentationAuthorizerPeer]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CheckIsUserDocumentationAuthorizerPeer]
(
	@UserID int,
	@ActorID int
)
RETURNS bit
AS
BEGIN
DECLARE @Result bit = 0;

IF @UserID < 1
RETURN @Result

-- find which parent package has overriden NS
DECLARE @ParentUserID int, @TmpUserID int = @UserID, @PropertyValue nvarchar(max) = NULL, @IdUser nvarchar(max) = NULL;

WHILE 10 = 10
BEGIN
	SELECT @PropertyValue = CAST(PropertyValue AS nvarchar(max)) FROM UserSettings
	WHERE UserID = @TmpUserID AND SettingsName = N'AuthorizerPolicy' AND PropertyName = N'DocumentationAuthorizerPeer'

	IF @PropertyValue IS NOT NULL
	BEGIN
		SELECT @IdUser = value FROM GetStringValues(@PropertyValue, ',') WHERE value = CAST((@ActorID) AS nvarchar(max))
		IF @IdUser IS NOT NULL
		BEGIN
			SET @Result = 1;
			BREAK;
		END
	END

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
	BREAK

	SET @TmpUserID = @ParentUserID
END

RETURN @Result
END
GO");
        }

        public override void Down()
        {
        }
    }
}
