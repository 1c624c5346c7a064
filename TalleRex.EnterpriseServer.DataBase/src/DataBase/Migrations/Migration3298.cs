/*
 * Redefines CheckIsUserAdmin to return 1 for @UserID -1, or for any Users row with RoleID 1,
 * whatever its PeerRoleId. It also rebuilds CheckIsUserDocumentationAuthorizerPeer so that it
 * reads the comma list through GetStringValues. The procedures call that function by name, so they
 * run its new body without being recreated.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3298, "#8411: Revert CheckIsUserAdmin and fix CheckIsUserDocumentationAuthorizerPeer")]
    public class Migration3298 : Migration
    {
        public override void Up()
        {
            // Each function is dropped when present and then created, so the script runs whether
            // or not the functions exist. In the authorizer walk, the nearest account that has a
            // DocumentationAuthorizerPeer value decides the result. An id matches only when a
            // value returned by GetStringValues equals the user's id converted to text.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserAdmin')
DROP FUNCTION [dbo].[CheckIsUserAdmin]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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
WHERE UserID = @UserID AND RoleID = 1) -- administrator; admin should have PeerRoleId = 0 ?
RETURN 1

RETURN 0
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserDocumentationAuthorizerPeer')
DROP FUNCTION [dbo].[CheckIsUserDocumentationAuthorizerPeer]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CheckIsUserDocumentationAuthorizerPeer]
(
	@UserID int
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
		SELECT @IdUser = value FROM GetStringValues(@PropertyValue, ',') WHERE value = CAST((@UserID) AS nvarchar(max))
		IF @IdUser IS NOT NULL
		SET @Result = 1
		BREAK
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
GO
");
        }

        public override void Down()
        {
        }
    }
}
