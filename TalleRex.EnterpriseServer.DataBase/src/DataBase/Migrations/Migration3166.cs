using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3166, "#4058: Devices: TPM")]
    public class Migration3166 : Migration
    {
        public override void Up()
        {
            // ScheduleTasks is cleared last, after the three tables whose rows refer to the task
            // by TaskID.
            Execute.Sql(@"
DELETE FROM Schedule WHERE TaskID='SCHEDULE_TASK_AZURE_POWERBI_SYNC';
DELETE FROM ScheduleTaskViewConfiguration WHERE TaskID='SCHEDULE_TASK_AZURE_POWERBI_SYNC';
DELETE FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_AZURE_POWERBI_SYNC';
DELETE FROM ScheduleTasks where TaskID = 'SCHEDULE_TASK_AZURE_POWERBI_SYNC';
");
        }
        public override void Down()
        {
        }
    }
}
