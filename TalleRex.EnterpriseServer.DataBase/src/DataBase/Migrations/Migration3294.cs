/*
 * Rebuilds the GetPasswordById stored procedure so that a peer account reads a password through
 * its owner's scope. A peer is turned away only when the password is private and the peer holds no
 * open AccessItems grant for it. Otherwise @ActorId is replaced by the peer's OwnerID before the
 * final query runs against the UsersTree of that account.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3294, "#7748: ES Security - Password Peer access; Peer with RoleId=0 is not an exception")]
    public class Migration3294 : Migration
    {
        public override void Up()
        {
            // Each GO ends a batch, because CREATE PROCEDURE must start its own batch. The refusal
            // path returns no result set at all, while an Id that does not exist gives an empty
            // one. Rows repeat once per matching TaggedItems row. ISNULL keeps the stored text
            // when decryption yields NULL.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordById')
DROP PROCEDURE [dbo].[GetPasswordById]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[GetPasswordById]	
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;

	DECLARE @IsPeer BIT;
	DECLARE @OwnerID INT;

	SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
	WHERE UserID = @ActorId

	IF @IsPeer = 1
	BEGIN
		IF NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
			WHERE [LinkedItemId] = @Id
			AND [LinkedItemType] = 2 -- Password type is 2
			AND [AccessStatus] = 2 -- AccessStatus Open is 2
			AND [AccessUserId] = @ActorId) AND EXISTS (SELECT [ID] FROM [dbo].[Passwords] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			exec dbo.CloseCYNEDEXKey;
			RETURN; -- Peer has no access to password
		END
		
		SET @ActorId = @OwnerID
	END 

 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,
	 n.UserId,
	 n.UpdatedDate,
	 ti.ID as 'TaggedItemId',
	 ti.LinkedItemId,
	 ti.LinkedItemType as 'LinkedItemTypeInt',
	 ti.TagType as 'TagTypeInt',
	 ti.TagTypeId,
	 ti.TagTypeName,
	 U.username,
	 N.CreatedBy,
	 N.UpdatedBy,
	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName,
	 ISNULL(dbo.CYNEDEXDecryptString(Version), Version) as Version
	 FROM [dbo].[Passwords] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO");
        }

        public override void Down()
        {
        }
    }
}
