/*
 * Adds a HideInMarketplace flag column to EcProducts.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4272, "#11521: Add a new setting 'Hide in Marketplace'")]
    public class Migration4272 : Migration
    {
        public override void Up()
        {
            // NOT NULL with DEFAULT(0) fills every existing row with 0, so the column can be added
            // to a table that already holds rows.
            Execute.Sql(
            @"  ALTER TABLE EcProducts
  ADD [HideInMarketplace] BIT NOT NULL DEFAULT(0);
GO");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
