/*
 * Replaces the UserParents function, which returns @UserID followed by each owner above it,
 * numbered in order by UserOrder, up to a top user.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3221, "Fix GetUserParents hangs")]
	public class Migration3221 : Migration
	{

		public override void Up()
		{
			// The top user is the user with no owner when @ActorID is -1, the peer's owner when
			// the actor is a peer, and otherwise the actor. The walk inserts each owner, stops
			// once it reaches the top (which is included), and breaks when OwnerID is NULL. For
			// example, user 7 owned by 5, owned by 1, with actor 1 gives rows 7, 5, 1.
			Execute.Sql(@"
ALTER FUNCTION [dbo].[UserParents]
(
	@ActorID int,
	@UserID int
)
RETURNS @T TABLE (UserOrder int IDENTITY(1,1), UserID int)
AS
BEGIN
	-- insert current user
	INSERT @T VALUES (@UserID)

	DECLARE @TopUserID int
	IF @ActorID = -1
	BEGIN
		SELECT @TopUserID = UserID FROM Users WHERE OwnerID IS NULL
	END
	ELSE
	BEGIN
		SET @TopUserID = @ActorID

		IF EXISTS (SELECT UserID FROM Users WHERE UserID = @ActorID AND IsPeer = 1)
		SELECT @TopUserID = OwnerID FROM Users WHERE UserID = @ActorID AND IsPeer = 1
	END

	-- owner
	DECLARE @OwnerID int, @TmpUserID int

	SET @TmpUserID = @UserID

	WHILE (@TmpUserID <> @TopUserID)
	BEGIN

		SET @OwnerID = NULL
		SELECT @OwnerID = OwnerID FROM Users WHERE UserID = @TmpUserID

		IF @OwnerID IS NOT NULL
		BEGIN
			INSERT @T VALUES (@OwnerID)
			SET @TmpUserID = @OwnerID
		END
		ELSE
		BEGIN
			Break;
		END
	END

RETURN
END

");
		}

		public override void Down()
		{
		}
	}
}
