/*
 * Adds two parameters to the SCHEDULE_TASK_RESTORE_USER task registered by Migration4857: a String
 * SELECTED_LICENSE_OFFER_IDS at order 4, and a Boolean CONFIRM_BILLABLE_SEATS at order 5 that
 * defaults to 'false'.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using System;
	using FluentMigrator;

	[Migration(4873, "#15220: Add licence-restore parameters to SCHEDULE_TASK_RESTORE_USER (Restore User epic #15211, B2)")]
	public class Migration4873 : Migration
	{
		public override void Up()
		{
			// Each insert is guarded, so a re-run adds nothing.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'SELECTED_LICENSE_OFFER_IDS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'SELECTED_LICENSE_OFFER_IDS', 'String', NULL, 4);
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID = 'CONFIRM_BILLABLE_SEATS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_RESTORE_USER', 'CONFIRM_BILLABLE_SEATS', 'Boolean', 'false', 5);
GO");
		}

		public override void Down()
		{
			// Removes only these two parameters, leaving the task and the three parameters from
			// 4857 in place.
			this.Execute.Sql(@"
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_RESTORE_USER' AND ParameterID IN ('SELECTED_LICENSE_OFFER_IDS', 'CONFIRM_BILLABLE_SEATS')
GO");
		}
	}
}
