/*
 * Registers a background scheduler task, SCHEDULE_TASK_RESTORE_USER, with the assembly-qualified
 * type name in TaskType, RoleID 0 and three integer parameters. Up inserts the task row and then
 * its parameters, each guarded by IF NOT EXISTS so a re-run adds nothing. Down removes them again.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	[Migration(4857, "#15219: Register the SCHEDULE_TASK_RESTORE_USER background task (Restore User epic #15211, enabler B1)")]
	public class Migration4857 : Migration
	{
		public override void Up()
		{
			// ParameterOrder 1 to 3 fixes the order of ITEM_ID, ACCOUNT_ID and RESTORED_BY_ID, and
			// none of them has a default value. Migration4873 adds orders 4 and 5 after these.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER')
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_RESTORE_USER',
            'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.RestoreUserTask, TalleRex.EnterpriseServer.Code',
            0);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'ITEM_ID')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'ITEM_ID', 'Integer', NULL, 1);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'ACCOUNT_ID')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'ACCOUNT_ID', 'Integer', NULL, 2);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'RESTORED_BY_ID')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'RESTORED_BY_ID', 'Integer', NULL, 3);
GO");
		}

		public override void Down()
		{
			// Parameters are deleted before the task row so none is left behind for a missing
			// task. This deletes every parameter of the task, including any added by later
			// migrations.
			this.Execute.Sql(@"
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER'
GO
DELETE FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER'
GO");
		}
	}
}
