/*
 * Registers the scheduled task type for changing O365 service plans, plus its three parameters,
 * with each insert guarded so a rerun adds no duplicates.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2040, "Change O365 Service Plans task")]
	public class Migration2040 : Migration
	{

		public override void Up()
		{
			// The parameters are checked as a group: if any row exists for this task ID, none of
			// the three is inserted, so an existing partial set stays as it is. ParameterOrder 1
			// to 3 fixes their order, and all three default to null.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'TalleRex.EnterpriseServer.ChangeO365ServicePlansTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'ACTIONS_DATA_SERIALIZED', 'String', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'INITIATOR_EMAIL', 'String', null, 3);
END
GO
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
