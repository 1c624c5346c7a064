/*
 * Migration 3 drops dbo.__FluentMigrationsHistory if it exists. The existence check lets the
 * migration also run on databases that never had that table.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(3, "RemoveOldMigrationTable")]
    public class Migration0003 : Migration
    {
        public override void Up()
        {
            if (this.TableExists("__FluentMigrationsHistory", "dbo"))
                Delete.Table("__FluentMigrationsHistory");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
