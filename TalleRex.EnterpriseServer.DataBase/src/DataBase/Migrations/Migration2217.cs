/*
 * Adds the Boolean parameter WINDOWS_IS_NOT_ACTIVATED, with default 'false' and order 20, to the
 * SCHEDULE_TASK_DEVICES_REPORT schedule task, skipping the insert when the task already has it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2217, "#1551. Add new parameter Windows Is Not Activated")]
public class Migration2217 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'WINDOWS_IS_NOT_ACTIVATED')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'WINDOWS_IS_NOT_ACTIVATED', 'Boolean', 'false', 20);
END
GO");
	}

	public override void Down()
	{
	}
}
