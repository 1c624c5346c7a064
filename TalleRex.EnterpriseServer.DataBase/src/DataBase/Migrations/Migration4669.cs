/*
 * Adds a nullable LogoUrl column of up to 1024 characters to IntuneApps, then stores a
 * PhotosSystemAlbums setting for user 1. Both steps check first, so a rerun changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4669, "User Story 14073: [Intune Apps] Add LogoUrl column to IntuneApps table")]
    public class Migration4669 : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("IntuneApps").Column("LogoUrl").Exists())
            {
                // Because the column is nullable, it can be added to a table that already has
                // rows; those rows start with NULL.
                Alter.Table("IntuneApps")
                    .AddColumn("LogoUrl").AsString(1024).Nullable();
            }

            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM UserSettings WHERE SettingsName='PhotosSystemAlbums' AND PropertyName='DocumentationSystemAlbum_5_IntuneAppLogos')
BEGIN
    INSERT INTO UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (1, 'PhotosSystemAlbums', 'DocumentationSystemAlbum_5_IntuneAppLogos', 'IntuneAppLogos;5')
END");
        }

        public override void Down()
        {
        }
    }
}
