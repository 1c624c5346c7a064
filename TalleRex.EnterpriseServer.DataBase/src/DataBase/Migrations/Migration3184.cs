/*
 * Replaces every occurrence of CoreEnterpriseServer in ScheduleTasks.TaskType with
 * EnterpriseServer, so 'X, TalleRex.CoreEnterpriseServer.Code' becomes 'X,
 * TalleRex.EnterpriseServer.Code'.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3184, "#4172: Project structure renaming")]
    public class Migration3184 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"UPDATE ScheduleTasks SET TaskType = REPLACE(TaskType, 'CoreEnterpriseServer', 'EnterpriseServer');");
        }

        public override void Down()
        {
        }
    }
}
