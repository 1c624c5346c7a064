/*
 * Creates the GalleryAlbum table if it is absent and replaces five stored procedures that read,
 * insert, update and delete its rows. Each album belongs to a user through a foreign key with
 * cascading delete, so deleting a user row also removes that user's albums. Each run drops and
 * recreates the procedures, so running Up again leaves one current copy of each.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2011, "Add GalleryAlbum table and SPs")]
    public class Migration2011 : Migration
    {
        public override void Up()
        {
            // GO splits the script into batches so that each CREATE PROCEDURE is the first
            // statement of its batch, as T-SQL requires. AddGalleryAlbum leaves both dates to the
            // GETDATE defaults, copies CreatedBy into UpdatedBy, and returns the new Id through
            // its OUTPUT parameter using SCOPE_IDENTITY. UpdateGalleryAlbum takes UpdatedDate from
            // the caller and does not change CreatedDate or CreatedBy.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'GalleryAlbum')
BEGIN
	CREATE TABLE [dbo].[GalleryAlbum](
		[Id] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[UserId] INT NOT NULL,
		[Name] NVARCHAR(100) NOT NULL,
		[CreatedDate] DATETIME NOT NULL DEFAULT GETDATE(),
		[UpdatedDate] DATETIME NOT NULL DEFAULT GETDATE(),
		[CreatedBy] INT NOT NULL,
		[UpdatedBy] INT NOT NULL
	)

	ALTER TABLE [dbo].[GalleryAlbum]
	ADD CONSTRAINT User_GalleryAlbum_CascadeOnDelete
	FOREIGN KEY (UserId) REFERENCES dbo.Users(UserID) ON DELETE CASCADE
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
      ga.[UpdatedBy]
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
      ga.[UpdatedBy]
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
	@CreatedBy int
)
AS
BEGIN
 	 INSERT INTO [dbo].[GalleryAlbum]
           ([UserId]
           ,[Name]
           ,[CreatedBy]
           ,[UpdatedBy])
     VALUES
           (@UserId
           ,@Name
           ,@CreatedBy
           ,@CreatedBy)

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
	@UpdatedDate datetime
)
AS
BEGIN
   UPDATE [dbo].[GalleryAlbum]
   SET [UserId] = @UserId
      ,[Name] = @Name
      ,[UpdatedDate] = @UpdatedDate
      ,[UpdatedBy] = @UpdatedBy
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

        /// <summary>
        /// Rollback runs no SQL, so the table and procedures stay as Up left them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
