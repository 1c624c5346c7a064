/*
 * Removes the PeerId column that Migration3387 adds to Users and adds a nullable integer PeerId to
 * ExchangeAccounts, leaving existing accounts NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3394, "#10915 - Users: Org + Peer Users. Update PeerId")]
    public class Migration3394 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"ALTER TABLE [Users] DROP COLUMN PeerId");
            Execute.Sql(@"ALTER TABLE [ExchangeAccounts] ADD PeerId INT NULL");
        }

        public override void Down()
        {
        }
    }
}
