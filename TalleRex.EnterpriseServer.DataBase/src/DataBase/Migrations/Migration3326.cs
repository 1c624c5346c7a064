/*
 * Adds a nullable NVARCHAR(max) column MetaData to dbo.AssetManagerAssetTypeProperties, and
 * existing rows get NULL. The sys.columns check skips the ALTER when the column is already there.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3326, "#9670: Assets: new property types")]
    public class Migration3326 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'MetaData' AND [object_id] = OBJECT_ID(N'AssetManagerAssetTypeProperties'))
	BEGIN
		ALTER TABLE [dbo].[AssetManagerAssetTypeProperties] ADD [MetaData] NVARCHAR (max) NULL
	END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
