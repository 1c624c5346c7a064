/*
 * Adds a non-null IsPrivate flag to GalleryAlbum and recreates the album procedures so that reads
 * return the flag and inserts and updates write it. All the work runs as one raw T-SQL script from
 * Up. Each procedure is dropped first when it exists, so the script can create it again under the
 * same name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2015 orders this migration after lower-numbered ones, and FluentMigrator records it
    /// as applied once Up succeeds.
    /// </summary>
    [Migration(2015, "Add GalleryAlbum IsPrivate column")]
    public class Migration2015 : Migration
    {
        /// <summary>
        /// The column is added only when the GalleryAlbum table exists. DEFAULT(0) fills existing
        /// rows, so albums created earlier read as not private.
        /// </summary>
        public override void Up()
        {
            // GO splits the script into batches, which CREATE PROCEDURE needs because it must open
            // its own batch. AddGalleryAlbum copies @CreatedBy into UpdatedBy and returns the new
            // key in @Id via SCOPE_IDENTITY. UpdateGalleryAlbum always overwrites IsPrivate, so
            // callers must pass the current value.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'GalleryAlbum')
BEGIN
    ALTER TABLE [dbo].[GalleryAlbum]
    ADD IsPrivate BIT NOT NULL DEFAULT(0)
    END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGalleryAlbumById')
DROP PROCEDURE GetGalleryAlbumById
GO
CREATE PROCEDURE [dbo].[GetGalleryAlbumById]    
(
    @Id bigint
)
AS
BEGIN
     SELECT
       ga.[Id],
      ga.[UserId],
      ga.[Name],
      ga.[CreatedDate],
      ga.[UpdatedDate],
      ga.[CreatedBy],
      ga.[UpdatedBy],
      ga.[IsPrivate]
     FROM [dbo].[GalleryAlbum] ga
     WHERE ga.ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGalleryAlbumByUserId')
DROP PROCEDURE GetGalleryAlbumByUserId
GO
CREATE PROCEDURE [dbo].[GetGalleryAlbumByUserId]    
(
    @UserId bigint
)
AS
BEGIN
     SELECT
       ga.[Id],
      ga.[UserId],
      ga.[Name],
      ga.[CreatedDate],
      ga.[UpdatedDate],
      ga.[CreatedBy],
      ga.[UpdatedBy],
      ga.[IsPrivate]
     FROM [dbo].[GalleryAlbum] ga
     WHERE ga.UserId = @UserId
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddGalleryAlbum')
DROP PROCEDURE AddGalleryAlbum
GO
CREATE PROCEDURE [dbo].[AddGalleryAlbum]    
(
    @Id bigint OUTPUT,
    @UserId int,
    @Name nvarchar(100),
    @CreatedBy int,
    @IsPrivate bit
)
AS
BEGIN
     INSERT INTO [dbo].[GalleryAlbum]
           ([UserId]
           ,[Name]
           ,[CreatedBy]
           ,[UpdatedBy]
           ,[IsPrivate])
     VALUES
           (@UserId
           ,@Name
           ,@CreatedBy
           ,@CreatedBy
           ,@IsPrivate)

    SET @Id = SCOPE_IDENTITY()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateGalleryAlbum')
DROP PROCEDURE UpdateGalleryAlbum
GO
CREATE PROCEDURE [dbo].[UpdateGalleryAlbum] 
(
    @Id bigint,
    @UserId int,
    @Name nvarchar(100),
    @UpdatedBy int,
    @UpdatedDate datetime,
    @IsPrivate bit
)
AS
BEGIN
   UPDATE [dbo].[GalleryAlbum]
   SET [UserId] = @UserId
      ,[Name] = @Name
      ,[UpdatedDate] = @UpdatedDate
      ,[UpdatedBy] = @UpdatedBy
      ,[IsPrivate] = @IsPrivate
 WHERE Id = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteGalleryAlbum')
DROP PROCEDURE DeleteGalleryAlbum
GO
CREATE PROCEDURE [dbo].[DeleteGalleryAlbum] 
(
    @Id bigint
)
AS
BEGIN
   DELETE FROM [dbo].[GalleryAlbum]
    WHERE Id = @Id
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
