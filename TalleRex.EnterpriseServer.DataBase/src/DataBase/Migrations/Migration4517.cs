/*
 * Registers the SCHEDULE_TASK_INTUNE_APPS_SYNC scheduled task and its two Integer parameters,
 * ORG_ITEM_ID at order 0 and AUTOPILOT_ACTION at order 1, both defaulting to '0'.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4517, "#13221: Intune Agent Deployment Enhancements – Key Lifecycle, Version Tracking & Reporting")]
    public class Migration4517 : Migration
    {
        public override void Up()
        {
            // The task row is inserted before its parameters. Each insert sits in its own
            // GO-separated batch behind its own NOT EXISTS check, so a rerun skips only the rows
            // already present and still adds any that are missing.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_INTUNE_APPS_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.IntuneAppsSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_INTUNE_APPS_SYNC' AND ParameterID = 'ORG_ITEM_ID')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'ORG_ITEM_ID', 'Integer', '0', 0);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_INTUNE_APPS_SYNC' AND ParameterID = 'AUTOPILOT_ACTION')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_INTUNE_APPS_SYNC', 'AUTOPILOT_ACTION', 'Integer', '0', 1);
GO

            ");
        }

        public override void Down()
        {
        }
    }
}
