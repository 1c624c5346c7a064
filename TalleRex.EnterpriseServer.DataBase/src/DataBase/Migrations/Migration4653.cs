using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4653, "#13382: Add role/license filter parameters to MosMissingO365UserNotificationTask")]
	public class Migration4653 : Migration
	{
		public override void Up()
		{
			// Each insert is guarded by a NOT EXISTS check on TaskID and ParameterID, so rerunning
			// this script never duplicates a parameter row. Both default to 'false', leaving
			// existing task behaviour unchanged until enabled.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION' AND ParameterID = 'EXCLUDE_ELEVATED_ROLES')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', 'EXCLUDE_ELEVATED_ROLES', 'Boolean', 'false', 5)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION' AND ParameterID = 'EXCLUDE_INSUFFICIENT_LICENSE_QUOTA')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', 'EXCLUDE_INSUFFICIENT_LICENSE_QUOTA', 'Boolean', 'false', 6)
END
GO
");
		}

		/// <summary>
		/// Down is empty, so rolling back leaves both parameter rows in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
