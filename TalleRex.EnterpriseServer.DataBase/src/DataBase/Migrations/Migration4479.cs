/*
 * Empties the history table created by migration 4469. The DELETE has no WHERE clause and, unlike
 * TRUNCATE, leaves the identity counter where it was.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4479, "[#12689]: Update SmileBack filter in widget")]
    public class Migration4479 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"DELETE FROM [dbo].[SmileBackDataHistory]");
        }

        public override void Down()
        {
        }
    }
}
