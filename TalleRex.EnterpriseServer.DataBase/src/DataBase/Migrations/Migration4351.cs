/*
 * Migration 4351 sets the TaskType of the ScheduleTasks row with TaskID
 * SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE; Down does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4351, "#12552: Add new features to the Scheduler for running long-term tasks")]
    public class Migration4351 : Migration
    {
        public override void Up()
        {
            // TaskType takes an assembly-qualified name (type, comma, assembly); if no row has
            // that TaskID, the update changes nothing.
            Execute.Sql(@"
UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MosO365CredentialRegenerateTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE'
GO

");
        }

        public override void Down()
        {
        }
    }
}
