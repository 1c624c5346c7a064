/*
 * Creates the GalleryImageInfo table, whose rows describe images in a gallery album, and replaces
 * the procedures that read, add, update and delete those rows. It also replaces a procedure that
 * lists the tagged items for an album. Each row points at a GalleryAlbum through a cascading
 * foreign key, so deleting an album also removes its image rows. Deleting a user whose albums
 * cascade away has the same effect. The table is created only when it is missing, and each run
 * drops and recreates every procedure. Hashtags is kept as a single text value per image.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2012, "Add GalleryImageInfo table and SPs")]
    public class Migration2012 : Migration
    {
        /// <summary>
        /// Up sends the whole script through one Execute.Sql call, and its GO lines divide it into
        /// batches.
        /// </summary>
        public override void Up()
        {
            // GetGalleryImageInfoById returns the album key under the name AlbumId, but
            // GetGalleryImageInfoByGalleryAlbumId returns it as GalleryAlbumId, so code that reads
            // both result sets must map each name. AddGalleryImageInfo passes IsMainImage
            // explicitly, sets UpdatedBy to CreatedBy and returns the new Id using SCOPE_IDENTITY.
            // UpdateGalleryImageInfo rewrites every editable column, including GalleryAlbumId, so
            // it can move an image to another album. GetGalleryTaggedItems joins TaggedItems to
            // images on LinkedItemId. For album 7 holding images 40 and 41, it returns that user's
            // tags whose LinkedItemId is 40 or 41, each with its ImageId and GalleryId 7.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'GalleryImageInfo')
BEGIN
	CREATE TABLE [dbo].[GalleryImageInfo](
		[Id] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[GalleryAlbumId] BIGINT NOT NULL,
		[IdDocument] uniqueidentifier NOT NULL,
		[ExternalPath] NVARCHAR(MAX) NOT NULL,
		[Name] NVARCHAR(100) NOT NULL,
		[DateOfCreation] DATETIME NOT NULL,
		[Title] NVARCHAR(100) NOT NULL,
		[Hashtags] NVARCHAR(MAX) NOT NULL,
		[IsMainImage] bit NOT NULL DEFAULT 0,
		[CreatedDate] DATETIME NOT NULL DEFAULT GETDATE(),
		[UpdatedDate] DATETIME NOT NULL DEFAULT GETDATE(),
		[CreatedBy] INT NOT NULL,
		[UpdatedBy] INT NOT NULL
	)

	ALTER TABLE [dbo].[GalleryImageInfo]
	ADD CONSTRAINT GalleryAlbum_GalleryImageInfo_CascadeOnDelete
	FOREIGN KEY (GalleryAlbumId) REFERENCES dbo.GalleryAlbum(Id) ON DELETE CASCADE
	END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGalleryImageInfoById')
DROP PROCEDURE GetGalleryImageInfoById
GO
CREATE PROCEDURE [dbo].[GetGalleryImageInfoById]	
(
	@Id bigint
)
AS
BEGIN
 	 SELECT [Id]
      ,[GalleryAlbumId] as 'AlbumId'
      ,[IdDocument]
      ,[ExternalPath]
      ,[Name]
      ,[DateOfCreation]
      ,[Title]
      ,[Hashtags]
	  ,[IsMainImage]
      ,[CreatedDate]
      ,[UpdatedDate]
      ,[CreatedBy]
      ,[UpdatedBy]
  FROM [dbo].[GalleryImageInfo]
	 WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGalleryImageInfoByGalleryAlbumId')
DROP PROCEDURE GetGalleryImageInfoByGalleryAlbumId
GO
CREATE PROCEDURE [dbo].[GetGalleryImageInfoByGalleryAlbumId]	
(
	@GalleryAlbumId bigint
)
AS
BEGIN
 	 SELECT [Id]
      ,[GalleryAlbumId]
      ,[IdDocument]
      ,[ExternalPath]
      ,[Name]
      ,[DateOfCreation]
      ,[Title]
      ,[Hashtags]
	  ,[IsMainImage]
      ,[CreatedDate]
      ,[UpdatedDate]
      ,[CreatedBy]
      ,[UpdatedBy]
  FROM [dbo].[GalleryImageInfo]
	 WHERE [GalleryAlbumId] = @GalleryAlbumId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddGalleryImageInfo')
DROP PROCEDURE AddGalleryImageInfo
GO
CREATE PROCEDURE [dbo].[AddGalleryImageInfo]	
(
	@Id bigint OUTPUT,
	@GalleryAlbumId bigint,
    @IdDocument uniqueidentifier,
    @ExternalPath nvarchar(max),
    @Name nvarchar(100),
    @DateOfCreation datetime,
    @Title nvarchar(100),
    @Hashtags nvarchar(max),
	@IsMainImage bit,
    @CreatedBy int
)
AS
BEGIN
 	 INSERT INTO [dbo].[GalleryImageInfo]
           ([GalleryAlbumId]
           ,[IdDocument]
           ,[ExternalPath]
           ,[Name]
           ,[DateOfCreation]
           ,[Title]
           ,[Hashtags]
		   ,[IsMainImage]
           ,[CreatedBy]
           ,[UpdatedBy])
     VALUES
           (@GalleryAlbumId
           ,@IdDocument
           ,@ExternalPath
           ,@Name
           ,@DateOfCreation
           ,@Title
           ,@Hashtags
		   ,@IsMainImage
           ,@CreatedBy
           ,@CreatedBy)

	SET @Id = SCOPE_IDENTITY()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateGalleryImageInfo')
DROP PROCEDURE UpdateGalleryImageInfo
GO
CREATE PROCEDURE [dbo].[UpdateGalleryImageInfo]	
(
	@Id bigint,
	@GalleryAlbumId bigint,
    @IdDocument uniqueidentifier,
    @ExternalPath nvarchar(max),
    @Name nvarchar(100),
    @DateOfCreation datetime,
    @Title nvarchar(100),
    @Hashtags nvarchar(max),
	@IsMainImage bit,
    @UpdatedDate datetime,
    @UpdatedBy int
)
AS
BEGIN
 	 UPDATE [dbo].[GalleryImageInfo]
   SET [GalleryAlbumId] = @GalleryAlbumId
      ,[IdDocument] = @IdDocument
      ,[ExternalPath] = @ExternalPath
      ,[Name] = @Name
      ,[DateOfCreation] = @DateOfCreation
      ,[Title] = @Title
      ,[Hashtags] = @Hashtags
	  ,[IsMainImage] = @IsMainImage
      ,[UpdatedDate] = @UpdatedDate
      ,[UpdatedBy] = @UpdatedBy
 WHERE Id = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteGalleryImageInfo')
DROP PROCEDURE DeleteGalleryImageInfo
GO
CREATE PROCEDURE [dbo].[DeleteGalleryImageInfo]	
(
	@Id bigint
)
AS
BEGIN
   DELETE FROM [dbo].[GalleryImageInfo]
	WHERE Id = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetGalleryTaggedItems')
DROP PROCEDURE GetGalleryTaggedItems
GO
CREATE PROCEDURE [dbo].[GetGalleryTaggedItems]	
(
	@UserId int,
	@GalleryId int
)
AS
BEGIN
	SELECT 
		ti.TagType,
		ti.TagTypeId,
		ti.LinkedItemType,
		ti.LinkedItemId,
		gii.id AS 'ImageId',
		ga.id AS 'GalleryId',
		ti.UserId AS 'UserId'
	FROM 
		TaggedItems ti
		INNER JOIN GalleryImageInfo gii ON ti.LinkedItemId = gii.Id
		INNER JOIN GalleryAlbum ga ON gii.GalleryAlbumId = ga.id
	WHERE ga.id = @GalleryId
	AND ti.UserId = @UserId
END
GO
");
        }

        /// <summary>
        /// Rollback runs no SQL, so the table and procedures stay in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
