/*
 * Adds a Boolean parameter ATTRIBUTE_TEST_MODE, defaulting to 'true' with ParameterOrder 17, to
 * the SCHEDULE_TASK_MOS_O365_USER_SYNC task. The IF NOT EXISTS check prevents a duplicate row, and
 * Down throws.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4059, "#11114: Add test mode for Sync user Attributes")]
public class Migration4059 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' AND ParameterID='ATTRIBUTE_TEST_MODE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'ATTRIBUTE_TEST_MODE', 'Boolean', 'true', 17);
END
GO

");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
