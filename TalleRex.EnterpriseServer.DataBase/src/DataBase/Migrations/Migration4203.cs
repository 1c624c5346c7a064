/*
 * Adds a nullable Tooltip column of up to 2048 characters to AssetManagerAssetTypeProperties,
 * which leaves existing rows NULL, and skips the ALTER when information_schema already lists that
 * column for the table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4203, "#11324: Add Multiline Tool Tip Field to Property Forms for Enhanced Guidance")]
    public class Migration4203 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AssetManagerAssetTypeProperties' AND COLUMN_NAME='Tooltip')
BEGIN
    ALTER TABLE AssetManagerAssetTypeProperties ADD [Tooltip] NVARCHAR(2048) NULL;
END
GO");
        }

        public override void Down()
        {
        }
    }
}
