/*
 * Part of a migration class whose Down override does nothing, so rollback leaves the schema
 * unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    public partial class Migration4984 : Migration
    {
        public override void Down()
        {
        }
    }
}
