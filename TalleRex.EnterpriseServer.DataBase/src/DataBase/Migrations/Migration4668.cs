/*
 * Deletes every row of SmileBackDataHistory. There is no filter, so running it again on an empty
 * table removes nothing and raises no error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4668, "[#14083] Clear SmileBackDataHistory cache to fix incorrect Survey Response Rate calculation")]
    public class Migration4668 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
                DELETE FROM [dbo].[SmileBackDataHistory]
            ");
        }

        public override void Down()
        {
        }
    }
}
