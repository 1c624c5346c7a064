/*
 * Recreates GetPasswordById with a peer check. A peer with PeerRoleId above 0 gets no result set
 * unless it has an open access item for the password or the password is not private. Any peer that
 * passes then reads with its owner's ID.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3291, "#7748: ES Security - Password Peer access")]
	public class Migration3291 : Migration
	{
		public override void Up()
		{
			// GO lines mark batch boundaries, because CREATE PROCEDURE must start its batch. The
			// ANSI_NULLS and QUOTED_IDENTIFIER settings in force at creation are kept with the
			// procedure. An unknown @ActorId leaves @IsPeer NULL and takes the non-peer path. The
			// key is closed before the early RETURN, so every open is matched by a close. Rows are
			// limited to owners within UsersTree(@ActorId, 1). The LEFT JOIN gives one row per
			// tag, or one row with NULL tag columns.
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

	DECLARE @PeerRoleId INT;
	DECLARE @IsPeer BIT;
	DECLARE @OwnerID INT;

	SELECT @IsPeer = IsPeer, @OwnerID = OwnerID, @PeerRoleId = PeerRoleId FROM Users
	WHERE UserID = @ActorId

	IF @IsPeer = 1
	BEGIN
		IF @PeerRoleId > 0 AND NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
			WHERE [LinkedItemId] = @Id
			AND [LinkedItemType] = 2 -- Password type is 2
			AND [AccessStatus] = 2 -- AccessStatus Open is 2
			AND [AccessUserId] = @ActorId) AND NOT EXISTS (SELECT [ID] FROM [dbo].[Passwords] WHERE [ID] = @Id AND [IsPrivate] = 0)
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
