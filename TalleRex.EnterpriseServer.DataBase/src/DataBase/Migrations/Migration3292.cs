/*
 * Registers the GDAP admin relationships checking scheduled task, with its NOTIFY_EMAIL and
 * DAYS_BEFORE_EXPIRATION_NOTIFY parameters and its ASP.NET view control.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3292, "#8007: Task for checking Delegated Admin Relationships expiring")]
	public class Migration3292 : Migration
	{
		public override void Up()
		{
			// All four inserts sit under one IF NOT EXISTS on the ScheduleTasks TaskID. A database
			// that already has the task therefore gets none of the parameter or view rows either.
			// DAYS_BEFORE_EXPIRATION_NOTIFY defaults to 30, and the two parameters take
			// ParameterOrder 1 and 2.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.GdapAdminRelationshipsCheckingTask, TalleRex.EnterpriseServer.Code', 1);
	
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', 'NOTIFY_EMAIL', 'String', '', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', 'DAYS_BEFORE_EXPIRATION_NOTIFY', 'Int', '30', 2);
	
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/GdapAdminRelationshipsCheckingTask.ascx');
END
GO
");
		}

		/// <summary>
		/// Down is empty, so the task registration stays after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
