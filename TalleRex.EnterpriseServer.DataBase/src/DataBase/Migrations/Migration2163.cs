/*
 * Creates the StorageMigrationFolders table, which ties a storage space folder to a storage space
 * and a domain. It also creates three procedures that read, delete and upsert its rows by folder
 * ID. Each procedure is dropped when present and then created again, so the script can be rerun.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2163, "#1292 Cloud Folders - Migration")]
    public class Migration2163 : Migration
    {
        public override void Up()
        {
            // Deleting a StorageSpaceFolders row cascades to its rows here. The StorageSpaces key
            // has no cascade, so a storage space still referenced here cannot be deleted.
            // GetStorageMigrationFolders returns every row when passed 0.
            // AddStorageMigrationFolder updates the existing row for a folder ID instead of
            // inserting a second one.
            Execute.Sql(@"

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'StorageMigrationFolders')
BEGIN
    CREATE TABLE [dbo].StorageMigrationFolders(
	    [ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
	    [FolderId] [int] NOT NULL,
	    [StorageSpaceId] [int] NOT NULL,
	    [Domain] [nvarchar](255) NOT NULL
    )
	
	ALTER TABLE [dbo].StorageMigrationFolders  WITH CHECK ADD  CONSTRAINT [FK_StorageMigrationFolders_FolderId] FOREIGN KEY([FolderId])
	REFERENCES [dbo].StorageSpaceFolders ([ID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].StorageMigrationFolders  WITH CHECK ADD  CONSTRAINT [FK_StorageMigrationFolders_StorageSpaceId] FOREIGN KEY([StorageSpaceId])
	REFERENCES [dbo].[StorageSpaces] ([ID])
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetStorageMigrationFolders')
DROP PROCEDURE dbo.GetStorageMigrationFolders
GO

CREATE PROCEDURE [dbo].GetStorageMigrationFolders	
(
	@FolderId int
)
AS
BEGIN
 	 SELECT *
	 FROM StorageMigrationFolders
	 WHERE @FolderId = 0 OR FolderId = @FolderId
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeleteStorageMigrationFolder')
DROP PROCEDURE dbo.DeleteStorageMigrationFolder
GO
CREATE PROCEDURE [dbo].DeleteStorageMigrationFolder	
(
	@FolderId int
)
AS
BEGIN
 	 DELETE FROM StorageMigrationFolders
	 WHERE FolderId = @FolderId
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddStorageMigrationFolder')
DROP PROCEDURE dbo.AddStorageMigrationFolder
GO
CREATE PROCEDURE [dbo].AddStorageMigrationFolder	
(	
	@FolderId int,
	@StorageSpaceId int,
	@Domain nvarchar(255)
)
AS
BEGIN	

IF EXISTS (SELECT * FROM StorageMigrationFolders  WHERE FolderId = @FolderId)
	UPDATE StorageMigrationFolders
	   SET FolderId = @FolderId
		  ,StorageSpaceId = @StorageSpaceId
		  ,Domain = @Domain
	WHERE FolderId = @FolderId
ELSE
	INSERT INTO StorageMigrationFolders
			   (FolderId,StorageSpaceId,Domain)
		 VALUES
			   (@FolderId,@StorageSpaceId,@Domain)

END
GO
");
        }

        public override void Down()
        {
        }
    }
}
