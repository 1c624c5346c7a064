/*
 * Adds a String parameter, sixteenth in order, to the delete-user task and a OneDrive row to
 * O365ResourceGroups, each only when missing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3041, "Feature 2670: Add other owner for OneDrive when Delete user")]
	public class Migration3041 : Migration
	{
		public override void Up()
		{
			// The group check matches on Name, so any existing row named OneDrive blocks the
			// insert.
			Execute.Sql(
@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DELETE_USER' and ParameterID='ONE_DRIVE_NEW_OWNER')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DELETE_USER', 'ONE_DRIVE_NEW_OWNER', 'String', '', 16);
END
GO

IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name = 'OneDrive')
BEGIN
	INSERT INTO O365ResourceGroups ([Name]) values ('OneDrive')
END
GO
");
		}
		public override void Down()
		{
		}
	}
}
