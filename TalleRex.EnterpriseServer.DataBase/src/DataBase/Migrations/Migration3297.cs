/*
 * Adds CheckIsUserDocumentationAuthorizerPeer and rebuilds the password, note and certificate
 * get-by-id procedures. A peer listed in the DocumentationAuthorizerPeer setting of itself or an
 * owner may then read private items without a per-item grant. It also redefines CheckIsUserAdmin,
 * which returns 1 for @UserID -1 without a lookup and otherwise only for a Users row with RoleID 1
 * and PeerRoleId 0. All of it runs as one Execute.Sql script, split into batches at each GO.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so this runs after 3296, and
    /// its CREATE statements replace the procedures built there.
    /// </summary>
    [Migration(3297, "#8411: Security of Passwords")]
    public class Migration3297 : Migration
    {
        public override void Up()
        {
            // @ParentUserID is reset on each pass because a SELECT assignment that matches no row
            // keeps the old value. Without the reset, a missing Users row would reuse the last
            // owner id and the loop would never end. STRING_SPLIT does not trim, so '5, 42' yields
            // ' 42', which does not match. The procedures call the function only for private
            // items, and they refuse a peer only when it returns 0 and no open AccessItems row
            // exists. The function is created before the procedures that call it.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserDocumentationAuthorizerPeer')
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
		SELECT @IdUser = value FROM STRING_SPLIT(@PropertyValue, ',') WHERE value = CAST((@UserID) AS nvarchar(max))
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




-- Fix GetPasswordById
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordById')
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
		IF EXISTS (SELECT [ID] FROM [dbo].[Passwords] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			IF dbo.CheckIsUserDocumentationAuthorizerPeer(@ActorId) = 0 AND
				NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
				WHERE [LinkedItemId] = @Id
				AND [LinkedItemType] = 2 -- Password type is 2
				AND [AccessStatus] = 2 -- AccessStatus Open is 2
				AND [AccessUserId] = @ActorId)
			BEGIN
				exec dbo.CloseCYNEDEXKey;
				RETURN; -- Peer has no access to password
			END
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
GO




-- Fix GetNoteById
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNoteById')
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
		IF EXISTS (SELECT [ID] FROM [dbo].[Notes] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			IF dbo.CheckIsUserDocumentationAuthorizerPeer(@ActorId) = 0 AND
				NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
			    WHERE [LinkedItemId] = @Id
			    AND [LinkedItemType] = 1 -- Note type is 1
			    AND [AccessStatus] = 2 -- AccessStatus Open is 2
			    AND [AccessUserId] = @ActorId)
			BEGIN
				exec dbo.CloseCYNEDEXKey;
				RETURN; -- Peer has no access to note
			END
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
GO




-- Fix GetCertificateById
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCertificateById')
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
		IF EXISTS (SELECT [ID] FROM [dbo].[Certificates] WHERE [ID] = @Id AND [IsPrivate] = 1)
		BEGIN
			IF dbo.CheckIsUserDocumentationAuthorizerPeer(@ActorId) = 0 AND
				NOT EXISTS (SELECT [ID] FROM [dbo].[AccessItems]
			    WHERE [LinkedItemId] = @Id
			    AND [LinkedItemType] = 5 -- Certificate type is 5
			    AND [AccessStatus] = 2 -- AccessStatus Open is 2
			    AND [AccessUserId] = @ActorId)
			BEGIN
				exec dbo.CloseCYNEDEXKey;
				RETURN; -- Peer has no access to certificate
			END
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
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserAdmin')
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
WHERE UserID = @UserID AND RoleID = 1 AND PeerRoleId = 0) -- administrator
RETURN 1

RETURN 0
END
GO
");
        }

        /// <summary>
        /// Down makes no changes, so a rollback keeps the function and procedures that Up created.
        /// </summary>
        public override void Down()
        {
        }
    }
}
