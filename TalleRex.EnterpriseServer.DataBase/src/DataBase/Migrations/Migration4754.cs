/*
 * Deletes every Schedule row for one task ID, then that task's ScheduleTasks row; Down changes
 * nothing, so rolling back keeps both deleted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4754, "#14389 - Remove Microsoft 365 Groups Caching scheduled task")]
    public class Migration4754 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
DELETE FROM Schedule WHERE TaskID='SCHEDULE_TASK_MICROSOFT365_GROUPS_CACHE'
DELETE FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_MICROSOFT365_GROUPS_CACHE'
");
        }

        public override void Down()
        {
        }
    }
}
