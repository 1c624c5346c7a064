/*
 * Rebuilds GetNoteById with the peer check, without opening or closing the CYNEDEX key because the
 * note text is returned as stored.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3296, "#7770: ES Security - Notes Peer access")]
    public class Migration3296 : Migration
    {
        public override void Up()
        {
            // A caller with no Users row leaves @IsPeer NULL, so the IF is false and the query
            // runs with the original @ActorId. A peer asking for a public note passes the check
            // and reads it under its owner's tree. A peer asking for a missing Id also passes the
            // check and gets an empty result. An untagged note yields one row with NULL tag
            // columns.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNoteById')
DROP PROCEDURE [dbo].[GetNoteById]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[GetNoteById]	
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	DECLARE @IsPeer BIT;
	DECLARE @OwnerID INT;

	SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
	WHERE UserID = @ActorId

	IF @IsPeer = 1
	BEGIN
		IF NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
			WHERE [LinkedItemId] = @Id
			AND [LinkedItemType] = 1 -- Note type is 1
			AND [AccessStatus] = 2 -- AccessStatus Open is 2
			AND [AccessUserId] = @ActorId) AND EXISTS (SELECT [ID] FROM [dbo].[Notes] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			RETURN; -- Peer has no access to note
		END
		
		SET @ActorId = @OwnerID
	END

 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 n.Note,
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
	 N.UpdatedBy
	 FROM [dbo].[Notes] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=1
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId=UsersTree.UserId
	 WHERE n.ID = @Id
END
GO");
        }

        public override void Down()
        {
        }
    }
}
