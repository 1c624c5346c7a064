/*
 * Migration 2243 sets RoleID to 3 on a fixed list of schedule tasks, including the Azure budget
 * checks, device and folder reports, domain expiration and distribution list reports.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
	[Migration(2243, "Show some Scheduled Tasks to Customer")]
	public class Migration2243 : Migration
	{
		public override void Up()
		{
			// TaskIDs not in the table are simply not matched, and rerunning the update gives the
			// same result.
			Execute.Sql(@"
UPDATE [dbo].[ScheduleTasks]
SET [RoleID] = 3
WHERE [TaskID] in ('SCHEDULE_TASK_AZURE_CHECK_BUDGET_EXCEED','SCHEDULE_TASK_AZURE_CHECK_REACHED_SUSPENSION_PERCENTAGE','SCHEDULE_TASK_AZURE_CHECK_REACHED_WARNING_PERCENTAGE','SCHEDULE_TASK_DEVICES_REPORT','SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT','SCHEDULE_TASK_DOMAIN_EXPIRATION','SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT','SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT','SCHEDULE_TASK_SEND_DEVICE_COMMAND')
");
		}

		public override void Down()
		{
		}
	}
}
