/*
 * Deletes every row from AzureUsersSyncResult and leaves the table itself in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3007, "#2301. Clear Azure Users sync results")]
    public class Migration3007 : Migration
    {
        public override void Up()
        {
            Execute.Sql("\r\ndelete AzureUsersSyncResult\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
