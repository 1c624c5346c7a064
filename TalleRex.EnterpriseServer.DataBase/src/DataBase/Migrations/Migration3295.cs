/*
 * Rebuilds GetCertificateById with the peer check used for passwords, run against the Certificates
 * table and item type 5. A peer with no open grant on a private certificate gets no result set.
 * Any other caller reads the certificate, its tags and its decrypted name fields, limited to the
 * UsersTree of the resolved actor.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3295, "#7771: ES Security - Certificates Peer access")]
    public class Migration3295 : Migration
    {
        public override void Up()
        {
            // After the peer block, a second lookup on Users moves @ActorId up one more level when
            // the account it now holds is itself a peer. It leaves @ActorId unchanged when that
            // account is not a peer or has no Users row. For example, peer 30 owned by peer 20,
            // which is owned by 10, ends with @ActorId 10.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCertificateById')
DROP PROCEDURE [dbo].[GetCertificateById]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[GetCertificateById]	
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
			AND [LinkedItemType] = 5 -- Certificate type is 5
			AND [AccessStatus] = 2 -- AccessStatus Open is 2
			AND [AccessUserId] = @ActorId) AND EXISTS (SELECT [ID] FROM [dbo].[Certificates] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			exec dbo.CloseCYNEDEXKey;
			RETURN; -- Peer has no access to certificate
		END
		
		SET @ActorId = @OwnerID
	END 

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId;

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
	 ISNULL(dbo.CYNEDEXDecryptString(PasswordName), PasswordName) as PasswordName,
	 n.Expires,
	 N.Subject,
	 N.SubjectAlternativeNames
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId and ti.LinkedItemType=5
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
