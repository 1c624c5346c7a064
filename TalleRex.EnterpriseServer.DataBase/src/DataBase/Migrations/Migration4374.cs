/*
 * Data migration that turns NULL archive sizes into 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // ReSharper disable once IdentifierTypo
    [Migration(4374, "Bug 12470: [Scheduled Tasks] Error in Archive Maintenance")]
    public class Migration4374 : Migration
    {
        public override void Up()
        {
            // Rows that already have a size keep it, so running this again changes nothing.
            Execute.Sql(@"
UPDATE ExchangeAccountsArchives SET Size= 0  WHERE Size is NULL
GO
");
        }

        public override void Down()
        {
        }
    }
}
