/*
 * Adds a private flag to assets and recreates the function that decides whether an actor may read
 * a documentation item. The function resolves a peer to its owner and looks the item up by type
 * through that owner's user tree. It grants access to anything found that is public or read by a
 * non-peer. Private items need the peer to be an authorizer or to hold a live open grant.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3385, "#10234: Asset Authorization Feature")]
    public class Migration3385 : Migration
    {

        /// <summary>
        /// The column add is guarded by a sys.columns check, and the function is dropped before
        /// CREATE, so Up runs on a database that already has either. Adding a NOT NULL column with
        /// DEFAULT 0 fills existing assets with 0. CREATE FUNCTION must open its own batch, which
        /// the GO separators provide.
        /// </summary>
        public override void Up()
        {
            // LinkedItemType 1, 2, 4, 5 and 7 select Notes, Passwords, GalleryAlbum, Certificates
            // and AssetManagerAssets. Any other type, an unknown ID, or an item outside the tree
            // gives NULL and returns 0. An actor missing from Users leaves @IsPeer NULL and is
            // handled like a non-peer. A grant counts when ViewAvaialbleHours is -1, or when it is
            // positive and DATEDIFF counts at most that many hour boundaries since
            // SettedAccessAvailable: a 4-hour grant set at 10:59 holds at 14:59 but not at 15:00.
            // With both columns NULL, the limit is the hours in one month after UpdatedDate.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'[dbo].[AssetManagerAssets]') AND name = 'IsPrivate')
    ALTER TABLE dbo.AssetManagerAssets ADD IsPrivate bit DEFAULT 0 NOT NULL
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'HasDocumentationAccess') 
    DROP FUNCTION [dbo].[HasDocumentationAccess]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[HasDocumentationAccess](
    @ActorID int,
    @LinkedItemType int,
    @LinkedItemId int
)
    RETURNS BIT
AS
BEGIN
    DECLARE @IsPrivate BIT;
    DECLARE @IsPeer BIT;
    DECLARE @OwnerID INT;
    DECLARE @PeerID INT;

    SELECT @IsPeer = IsPeer, @PeerID = UserID, @OwnerID = OwnerID FROM Users WHERE UserID = @ActorId

    IF @IsPeer = 1 SET @ActorId = @OwnerID;

    SELECT @IsPrivate =
           CASE @LinkedItemType
               WHEN 1 THEN (SELECT n.IsPrivate
                            FROM [dbo].[Notes] n
                                     INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId = UsersTree.UserId
                            WHERE n.ID = @LinkedItemId)
               WHEN 2 THEN (SELECT n.IsPrivate
                            FROM [dbo].[Passwords] n
                                     INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId = UsersTree.UserId
                            WHERE n.ID = @LinkedItemId)
               WHEN 4 THEN (SELECT n.IsPrivate
                            FROM [dbo].[GalleryAlbum] n
                                     INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId = UsersTree.UserId
                            WHERE n.ID = @LinkedItemId)
               WHEN 5 THEN (SELECT n.IsPrivate
                            FROM [dbo].[Certificates] n
                                     INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId = UsersTree.UserId
                            WHERE n.ID = @LinkedItemId)
               WHEN 7 THEN (SELECT n.IsPrivate
                            FROM [dbo].[AssetManagerAssets] n
                                     INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON N.UserId = UsersTree.UserId
                            WHERE n.ID = @LinkedItemId)
               ELSE NULL --Unexpected LinkedItemType
               END
    IF @IsPrivate IS NULL RETURN 0; -- Item is not found or unexpected LinkedItemType

    IF @IsPeer = 1 AND @IsPrivate = 1
        BEGIN
            IF dbo.CheckIsUserDocumentationAuthorizerPeer(@PeerID) = 0 AND
               NOT EXISTS
                   (SELECT [ID]
                    FROM [dbo].[AccessItems]
                    WHERE [LinkedItemId] = @LinkedItemId
                      AND [LinkedItemType] = @LinkedItemType
                      AND [AccessStatus] = 2 -- AccessStatus Open
                      AND [AccessUserId] = @PeerID
                      AND (
                        (
                            ViewAvaialbleHours IS NOT NULL AND SettedAccessAvailable IS NOT NULL AND
                            (
                                ViewAvaialbleHours = -1 OR
                                (
                                    ViewAvaialbleHours > 0 AND
                                    DATEDIFF(hour, SettedAccessAvailable, GETUTCDATE()) <= ViewAvaialbleHours
                                    )
                                )
                            ) OR (
                            ViewAvaialbleHours IS NULL AND SettedAccessAvailable IS NULL AND
                            DATEDIFF(hour, UpdatedDate, GETUTCDATE()) <=
                            DATEDIFF(hour, UpdatedDate, DATEADD(month, 1, UpdatedDate))
                            )
                        ))
                BEGIN
                    RETURN 0; -- Peer has no access
                END
        END
    RETURN 1;
END
GO");
        }

        /// <summary>
        /// Rolling back past 3385 runs no SQL, so the IsPrivate column and the function stay.
        /// </summary>
        public override void Down()
        {
        }
    }
}
