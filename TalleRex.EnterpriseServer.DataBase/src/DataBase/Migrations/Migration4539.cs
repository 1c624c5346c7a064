/*
 * Changes AssetManagerArchivedAssetProperties.MetaData from varchar(255) to nvarchar(max) with an
 * unguarded ALTER, which keeps and converts existing values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4539, "#13036 Change field type")]
    public class Migration4539 : Migration
        {
            public override void Up()
            {
                Execute.Sql(@"
              ALTER TABLE [AssetManagerArchivedAssetProperties]
              ALTER COLUMN [MetaData] nvarchar(max)
            ");
            }

            public override void Down()
            {
            }
        }
}
