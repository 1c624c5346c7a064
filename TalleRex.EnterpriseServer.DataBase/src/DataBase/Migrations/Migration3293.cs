/*
 * Removes finished one-time schedules of six user and license tasks, meaning those of type OneTime
 * that have run and are disabled, together with their parameter rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3293, "#7753: Scheduled Tasks - OneTime tasks haven't been deleted")]
	public class Migration3293 : Migration
	{
		public override void Up()
		{
			// Parameter rows are deleted first because their subquery finds schedules through the
			// Schedule rows; deleting Schedule first would leave nothing to match. Both statements
			// use the same filter, so they select the same schedules.
			Execute.Sql(@"
DELETE FROM ScheduleParameters WHERE ScheduleId IN (SELECT ScheduleId FROM Schedule WHERE ScheduleTypeID = 'OneTime' AND LastRun IS NOT NULL AND Enabled=0 
	AND TaskID IN ('SCHEDULE_TASK_ASSIGN_O365_LICENSE',
		'SCHEDULE_TASK_CREATE_ORGANIZATION_USER',
		'SCHEDULE_TASK_DELETE_USER',
		'SCHEDULE_TASK_DISABLE_MAILBOX',
		'SCHEDULE_TASK_IMPORT_AZURE_AD_USERS',
		'SCHEDULE_TASK_SYNC_USERS_WITH_O365'));
GO
DELETE FROM Schedule WHERE ScheduleTypeID = 'OneTime' AND LastRun IS NOT NULL AND Enabled=0 
	AND TaskID IN ('SCHEDULE_TASK_ASSIGN_O365_LICENSE',
		'SCHEDULE_TASK_CREATE_ORGANIZATION_USER',
		'SCHEDULE_TASK_DELETE_USER',
		'SCHEDULE_TASK_DISABLE_MAILBOX',
		'SCHEDULE_TASK_IMPORT_AZURE_AD_USERS',
		'SCHEDULE_TASK_SYNC_USERS_WITH_O365') ;
GO
");
		}

		public override void Down()
		{
		}
	}
}
