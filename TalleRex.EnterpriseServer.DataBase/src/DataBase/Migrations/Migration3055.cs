/*
 * Adds a PropertyName column to gallery image records, fills it in for existing rows, and
 * recreates the stored procedure that inserts an image so it accepts and stores the new value. The
 * steps must run in this order, because both the backfill and the procedure use the column that
 * the first batch adds.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3055, "#2406: Documentation: gallery - multi organization supporting")]

    public class Migration3055 : Migration
    {
        public override void Up()
        {
            // The backfill takes the name of an Organization service item from packages owned by
            // the album's user. It touches only rows whose PropertyName is still NULL, so a rerun
            // leaves filled rows unchanged. The procedure is dropped and recreated rather than
            // altered. It writes @CreatedBy into both CreatedBy and UpdatedBy and returns the new
            // identity through @Id.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'PropertyName' AND [object_id] = OBJECT_ID(N'GalleryImageInfo'))
BEGIN
	ALTER TABLE [dbo].[GalleryImageInfo] ADD [PropertyName] nvarchar(100);
END
GO
UPDATE gii
SET gii.PropertyName = si.ItemName
FROM GalleryImageInfo gii
join GalleryAlbum ga ON ga.Id = gii.GalleryAlbumId
join Packages p ON p.UserID = ga.UserId
join ServiceItems si ON si.PackageID = p.PackageID
join ServiceItemTypes sit ON sit.ItemTypeID = si.ItemTypeID
where sit.DisplayName='Organization'
AND gii.PropertyName is NULL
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
    @CreatedBy int,
    @PropertyName nvarchar (100)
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
           ,[UpdatedBy]
           ,PropertyName)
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
           ,@CreatedBy
           ,@PropertyName)

	SET @Id = SCOPE_IDENTITY()
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
