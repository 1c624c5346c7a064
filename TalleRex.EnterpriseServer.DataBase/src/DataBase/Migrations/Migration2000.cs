/*
 * Applies the embedded update_db_2_0 script as migration 2000. Down does nothing, so the script's
 * changes stay after a rollback.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2000, "Update to CYNEDEX 2.0")]
    public class Migration2000 : Migration
    {

        public override void Up()
        {
            this.Execute.Sql(DataBase.Properties.Resources.update_db_2_0);
        }

        public override void Down()
        {
        }
    }
}
