/*
 * Makes GalleryAlbum.Type a non-null integer that defaults to 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4276, "#12177: Unhandled Exception on Photos Page Under Documents")]
    public class Migration4276 : Migration
    {
        public override void Up()
        {
            // The order matters. The default covers new rows, and the UPDATE turns existing NULLs
            // into 0. Only then can ALTER COLUMN ... NOT NULL succeed, since it fails while any
            // NULL remains.
            Execute.Sql(@"ALTER TABLE dbo.GalleryAlbum
ADD CONSTRAINT GalleryAlbum_Type_Default DEFAULT 0 FOR [Type]
GO
UPDATE GalleryAlbum SET [Type] = 0 where [Type] IS NULL
GO
ALTER TABLE dbo.GalleryAlbum 
ALTER COLUMN [Type] INT NOT NULL
GO");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
