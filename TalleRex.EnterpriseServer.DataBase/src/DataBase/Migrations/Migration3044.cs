/*
 * Sets RoleID to 3 on three scheduled tasks by TaskID; a TaskID not present is skipped, and a
 * rerun leaves the same values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3044, "#2671: 3 Scheduled Tasks for Customer level")]
	public class Migration3044 : Migration
	{
		public override void Up()
		{
			Execute.Sql(
@"UPDATE ScheduleTasks SET RoleID = 3 WHERE TaskID = 'SCHEDULE_TASK_HOSTED_SOLUTION_REPORT'
UPDATE ScheduleTasks SET RoleID = 3 WHERE TaskID = 'SCHEDULE_TASK_INACTIVE_USER_NOTIFICATION'
UPDATE ScheduleTasks SET RoleID = 3 WHERE TaskID = 'SCHEDULE_TASK_MOS_O365_USER_SYNC'
");
		}
		public override void Down()
		{
		}
	}
}
