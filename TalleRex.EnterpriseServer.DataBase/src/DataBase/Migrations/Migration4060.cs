/*
 * Adds a Boolean parameter TEST_MODE, defaulting to 'false' with order 11, to the
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC task, unless that parameter already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4060, "#10561. ConnectWiseSync - Test Mode")]
public class Migration4060 : Migration
{
	public override void Up()
	{
		// The INSERT names no columns, so its five values fill the table's columns in their
		// declared order.
		Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'TEST_MODE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'TEST_MODE', 'Boolean', 'false', 11)
END
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
