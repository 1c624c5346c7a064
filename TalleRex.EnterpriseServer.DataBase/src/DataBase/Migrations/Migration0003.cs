/*
 * Migration version 3 deletes the __FluentMigrationsHistory table when it exists, leaving
 * dbo.Versions, as mapped by MigrationVersionTable, to record applied migrations; Down is empty.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3, "RemoveOldMigrationTable")]
    public class Migration0003 : Migration
    {
        public override void Up()
        {       
            if (this.TableExists("__FluentMigrationsHistory", "dbo"))
            {
                Delete.Table("__FluentMigrationsHistory");
            }
        }

        public override void Down()
        {
        }
    }
}
