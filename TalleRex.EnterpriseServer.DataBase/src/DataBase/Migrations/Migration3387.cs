/*
 * Adds a nullable integer PeerId column to Users; existing rows get NULL and no other data
 * changes.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3387, "#10915 - Users: Org + Peer Users")]
    public class Migration3387 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"ALTER TABLE [Users] ADD PeerId INT NULL");
        }

        public override void Down()
        {
        }
    }
}
