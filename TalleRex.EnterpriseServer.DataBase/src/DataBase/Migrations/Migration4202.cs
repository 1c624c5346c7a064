/*
 * Adds a non-null IsRequired bit column to AssetManagerAssetTypeProperties, which gives existing
 * rows the default 0, and skips the ALTER when information_schema already lists that column for a
 * table of that name.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4202, "#11325: Add Required Checkbox to Property Forms")]
    public class Migration4202 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AssetManagerAssetTypeProperties' AND COLUMN_NAME='IsRequired')
BEGIN
    ALTER TABLE AssetManagerAssetTypeProperties ADD [IsRequired] BIT NOT NULL DEFAULT(0);
END
GO");
        }

        public override void Down()
        {
        }
    }
}
