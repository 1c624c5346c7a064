/*
 * Registers the SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN scheduled task, mapping it to its
 * implementing type string, with a single Int parameter ITEM_ID that has no default.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2233, "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN")]
	public class Migration2233 : Migration
	{
		public override void Up()
		{
			// The task row and its parameter are inserted together only when the task is absent,
			// so a rerun adds neither.
			base.Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN', 'TalleRex.EnterpriseServer.AzureTransitionToAzurePlanTask, TalleRex.EnterpriseServer.Code', 0);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN', 'ITEM_ID', 'Int', NULL, 1);
END
GO
            ");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
