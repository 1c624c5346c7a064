/*
 * Registers the SCHEDULE_TASK_NEW_COMMERCE_MIGRATION scheduled task with RoleID 0, along with an
 * Int ITEM_ID parameter defaulting to 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3210, "#4533: New Commerce Migration Scheduled Task")]
	public class Migration3210 : Migration
	{
		public override void Up()
		{
			// The parameter insert sits inside the same existence check as the task, so it runs
			// only when the task row is new. TaskType holds the type name followed by its
			// assembly.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_NEW_COMMERCE_MIGRATION')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_NEW_COMMERCE_MIGRATION', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.NewCommerceMigrationTask, TalleRex.EnterpriseServer.Code', 0);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_NEW_COMMERCE_MIGRATION', 'ITEM_ID', 'Int', '0', 1);
END
GO
");
		}
		public override void Down()
		{
		}
	}

}
