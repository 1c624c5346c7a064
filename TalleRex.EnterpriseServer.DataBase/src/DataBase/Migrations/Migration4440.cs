/*
 * Redefines the CanUpdateUserDetails SQL function, which returns 1 when an actor may edit a user
 * and 0 otherwise.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4440, "#13102 [ES Security] Peer can't edit another Peer")]
    public class Migration4440 : Migration
    {
        /// <summary>
        /// Actor -1 and self-edits pass. A peer is refused its own owner and from then on acts as
        /// that owner. The loop climbs OwnerID links upward from the target and stops at a NULL
        /// owner, returning 1 on meeting the actor. Example: peer P edits peer Q, both owned by O;
        /// the actor becomes O, Q's owner is O, so the result is 1.
        /// </summary>
        private const string Sql = @"ALTER FUNCTION [dbo].[CanUpdateUserDetails]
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
	RETURN 1

DECLARE @IsPeer bit
DECLARE @OwnerID int
DECLARE @RoleId int;
DECLARE @PeerRoleId int;

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID, @RoleId=RoleId, @PeerRoleId=PeerRoleId FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
BEGIN
	-- check if the peer is trying to update his owner
	IF @UserID = @OwnerID
		RETURN 0

	SET @ActorID = @OwnerID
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
GO";

        public override void Up()
        {
            Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
