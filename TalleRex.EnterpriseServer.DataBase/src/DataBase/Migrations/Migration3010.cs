/*
 * Sets both TaxCategory and TaxCategorySetup in EcProducts to nvarchar(15).
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3010, "Bug 2342: Issue with TaxCategory field length in DB")]
    public class Migration3010 : Migration
    {
        public override void Up()
        {
            // Any existing value longer than 15 characters makes the ALTER fail rather than being
            // cut short.
            Execute.Sql("\r\nALTER TABLE EcProducts ALTER COLUMN TaxCategory nvarchar(15)\r\nALTER TABLE EcProducts ALTER COLUMN TaxCategorySetup nvarchar(15)\r\nGO\r\n");
        }

        public override void Down()
        {
        }
    }
}
