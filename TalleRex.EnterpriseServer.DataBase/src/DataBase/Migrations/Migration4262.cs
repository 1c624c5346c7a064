/*
 * Renames three system album settings so that each property name and value carries an order
 * number, and adds a fourth album setting for Assets. It then adds a nullable Type column to
 * GalleryAlbum, fills it from the album name, and redefines GetGalleryAlbumByUserId to return that
 * column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4262, "#10606: Add Photos tab to Assets")]
    public class Migration4262 : Migration
    {
        public override void Up()
        {
            // Each renamed value has the form 'Name;number', and that number equals the Type given
            // below to the album of the same name; for example, Computers gets 2 in both places.
            // Of the setting changes, only the Assets insert checks for an existing row first. The
            // GO after ALTER TABLE ends the batch, so the UPDATEs that use Type are compiled after
            // the column exists. Albums with any other name keep a null Type.
            Execute.Sql(@"UPDATE UserSettings
SET [PropertyValue] = 'Servers;1', PropertyName = 'DocumentationSystemAlbum_1_Servers'
WHERE SettingsName = 'PhotosSystemAlbums' AND PropertyName = 'DocumentationSystemAlbum_Servers'

UPDATE UserSettings
SET [PropertyValue] = 'Infrastructure;3', PropertyName = 'DocumentationSystemAlbum_3_Infrastructure'
WHERE SettingsName = 'PhotosSystemAlbums' AND PropertyName = 'DocumentationSystemAlbum_Infrastructure'

UPDATE UserSettings
SET [PropertyValue] = 'Computers;2', PropertyName = 'DocumentationSystemAlbum_2_Computers'
WHERE SettingsName = 'PhotosSystemAlbums' AND PropertyName = 'DocumentationSystemAlbum_Computers'

IF NOT EXISTS(SELECT * FROM UserSettings WHERE SettingsName='PhotosSystemAlbums' AND PropertyName='DocumentationSystemAlbum_4_Assets')
BEGIN
    INSERT INTO UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (1, 'PhotosSystemAlbums', 'DocumentationSystemAlbum_4_Assets', 'Assets;4')
END
GO

ALTER TABLE GalleryAlbum
ADD [Type] INT NULL;
GO

UPDATE GalleryAlbum
SET [Type] = 1
WHERE Name = 'Servers'

UPDATE GalleryAlbum
SET [Type] = 2
WHERE Name = 'Computers'

UPDATE GalleryAlbum
SET [Type] = 3
WHERE Name = 'Infrastructure'

UPDATE GalleryAlbum
SET [Type] = 4
WHERE Name = 'Assets'
GO

ALTER PROCEDURE [dbo].[GetGalleryAlbumByUserId]    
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
      ga.[IsPrivate],
      ga.[Type]
     FROM [dbo].[GalleryAlbum] ga
     WHERE ga.UserId = @UserId
END
GO");
        }

        public override void Down()
        {
        }
    }
}
