/*
 * Deletes the SCHEDULE_TASK_DEVICES_MISSING_UPDATES_REPORT scheduled-task type together with the
 * rows that refer to it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2174, "Remove Devices Missing Updates Report from Task Type")]
    public class Migration2174 : Migration
    {
        public override void Up()
        {
            // Schedules, parameters and view settings are cleared before the ScheduleTasks row
            // itself, and running this again simply deletes nothing.
            Execute.Sql(@"
DELETE FROM dbo.Schedule WHERE TaskId='SCHEDULE_TASK_DEVICES_MISSING_UPDATES_REPORT';
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_DEVICES_MISSING_UPDATES_REPORT';
DELETE FROM dbo.ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_DEVICES_MISSING_UPDATES_REPORT';
DELETE from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_DEVICES_MISSING_UPDATES_REPORT';
");
        }

        public override void Down()
        {
        }
    }
}
