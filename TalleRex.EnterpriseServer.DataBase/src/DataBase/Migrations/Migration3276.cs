/*
 * Recreates CanGetUserDetails with one rule beyond the owner-chain walk. After a peer actor is
 * swapped for its owner, the actor's own owner is looked up, and the actor may see that owner's
 * details. Otherwise the function returns 1 for actor -1, for the user itself, and for any actor
 * on the user's OwnerID chain. It returns 0 when the chain ends without meeting the actor.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Reseller - strict access to root - revert
    /// </summary>
    [Migration(3276, "#7091: Reseller - strict access to root - revert")]
    public class Migration3276 : Migration
    {
        public override void Up()
        {
            // Take actor 20 owned by 10, asking about user 10. The second lookup sets @OwnerID to
            // 10, so the function returns 1 before any walk. For user 30 owned by 20, the walk's
            // first step returns 1. The self check comes after the swap so that a peer can see its
            // owner, which has by then become the actor.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CanGetUserDetails')
DROP FUNCTION [dbo].[CanGetUserDetails]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CanGetUserDetails]
(
	@ActorID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
RETURN 1

-- check if the user requests himself
IF @ActorID = @UserID
BEGIN
	RETURN 1
END

DECLARE @IsPeer bit
DECLARE @OwnerID int

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
SET @ActorID = @OwnerID

-- get user's owner
SELECT @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @UserID = @OwnerID
RETURN 1 -- user can get the details of his owner

-- check if the user requests himself
IF @ActorID = @UserID
BEGIN
	RETURN 1
END

DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
		BREAK

	IF @ParentUserID = @ActorID
	RETURN 1

	SET @TmpUserID = @ParentUserID
END

RETURN 0
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
