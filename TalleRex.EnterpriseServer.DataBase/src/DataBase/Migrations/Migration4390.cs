using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// An asset's location (AssetManagerAssets.LocationId), which 4406 turns into location tags and then drops: 3283
    /// creates the table without it, and SQL Server compiles 4406's whole batch, so the column must stand before
    /// 4406 runs. Added only while the table lacks it and 4406 has not run.
    /// </summary>
    [Migration(4390, "Documentation assets: the location 4406 moves to tags")]
    public class Migration4390 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF COL_LENGTH('dbo.AssetManagerAssets', 'LocationId') IS NULL
	AND NOT EXISTS (SELECT * FROM [dbo].[Versions] WHERE [Version] = 4406)
	ALTER TABLE [dbo].[AssetManagerAssets] ADD [LocationId] INT NULL
GO
");
        }

        public override void Down()
        {
        }
    }
}
