/*
 * Removes the SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE task with all schedules, parameters and
 * view settings that refer to it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2097, "Task COMPONENTS_VERSION_COMPARE deleted")]
    public class Migration2097 : Migration
    {
        public override void Up()
        {
            // ScheduleParameters is cleared first because it finds its rows through Schedule,
            // which is emptied next. ScheduleTasks goes last, after every row naming the task is
            // gone.
            Execute.Sql(@"
DELETE FROM ScheduleParameters WHERE ScheduleID IN (SELECT ScheduleID FROM Schedule WHERE TaskID='SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE');
DELETE FROM Schedule WHERE TaskID='SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE';
DELETE FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE'
DELETE FROM ScheduleTaskViewConfiguration WHERE TaskID='SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE';
DELETE FROM ScheduleTasks WHERE TaskID='SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE';
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
