/*
 * Migration 2244 registers the office restore schedule task with RoleID 1, its one integer
 * parameter and the ASP.NET control that displays it.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
	[Migration(2244, "Restore Users Office task")]
	public class Migration2244 : Migration
	{
		public override void Up()
		{
			// Each block has its own IF NOT EXISTS guard, so the script can be rerun. The
			// parameter row is only inserted along with a new task row. The view configuration can
			// be added even when the task already exists. TaskType holds the type name followed by
			// its assembly name.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE', 'TalleRex.EnterpriseServer.CustomersUsersOfficeRestoreTask, TalleRex.EnterpriseServer.Code', 1);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE', 'SELECTED_ITEM_ID', 'Int', NULL, 1);
END

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/CustomersUsersOfficeRestoreView.ascx');
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
