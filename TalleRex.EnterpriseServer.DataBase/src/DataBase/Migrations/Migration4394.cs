/*
 * Registers the SCHEDULE_TASK_SYNC_TEAMS_OWNERS scheduled task with RoleID 2 and its Int parameter
 * USER_ID, which defaults to '0', unless the task row already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4394, "#12781: Sync Teams Owners OneTimeTask")]
    public class Migration4394 : Migration
    {
        public override void Up()
        {
            // TaskType holds an assembly-qualified type name, with the type before the comma and
            // the assembly after it. Both inserts sit inside one guard, so the parameter is added
            // only together with a new task.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SYNC_TEAMS_OWNERS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_SYNC_TEAMS_OWNERS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.SyncTeamsOwnersOneTimeTask, TalleRex.EnterpriseServer.Code', 2);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SYNC_TEAMS_OWNERS', 'USER_ID', 'Int', '0', 1);
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
