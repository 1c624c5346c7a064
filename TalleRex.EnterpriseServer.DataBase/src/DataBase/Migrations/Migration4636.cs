/*
 * Registers a scheduled task in ScheduleTasks, keyed by its task ID and pointing at an
 * assembly-qualified type name, only when no row with that ID exists yet; Down leaves the row in
 * place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4636, "Add SCHEDULE_TASK_DOCUMENT_INDEX_SYNC scheduled task")]
    public class Migration4636 : Migration
    {
        public override void Up()
        {
            Execute.Sql("\r\nIF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_DOCUMENT_INDEX_SYNC')\r\nBEGIN\r\n\tINSERT INTO ScheduleTasks\r\n\tVALUES('SCHEDULE_TASK_DOCUMENT_INDEX_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DocumentIndexSyncTask, TalleRex.EnterpriseServer.Code', 1, 0)\r\nEND\r\nGO\r\n");
        }

        public override void Down()
        {
        }
    }
}
