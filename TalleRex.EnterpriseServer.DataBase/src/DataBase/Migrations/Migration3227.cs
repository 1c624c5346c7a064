/*
 * Registers the scheduled task SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT, the .NET type that
 * runs it, and its six parameters. The task row and its parameter rows are inserted together, and
 * only when no task with that TaskID exists, so running the script again adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3227, "Move Azure Aggregated Consumption Report to scheduled task (#4683)")]
	public class Migration3227 : Migration
	{

		public override void Up()
		{
			// TaskType holds the assembly-qualified type name, with the type before the comma and
			// the assembly after it. All six parameters are Int with the default '0' and
			// ParameterOrder 1 to 6. The check looks only at ScheduleTasks, so an existing task
			// that has no parameter rows gets none added.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureAggregatedConsumptionReportTask, TalleRex.EnterpriseServer.Code', 0);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'ITEM_ID', 'Int', '0', 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'BILLING_YEAR_FROM', 'Int', '0', 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'BILLING_MONTH_FROM', 'Int', '0', 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'BILLING_YEAR_TO', 'Int', '0', 4);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'BILLING_MONTH_TO', 'Int', '0', 5);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT', 'USER_FOR_NOTIFY_ID', 'Int', '0', 6);
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
