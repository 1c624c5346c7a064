/*
 * Sets new default values in ScheduleTaskParameters for three parameters of one scheduled task:
 * the notify address, the usage threshold and the include-all flag.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2225, "#911. Both Exchanges - Mailbox Space Scheduled Report. Updated Default Values")]
	public class Migration2225 : Migration
	{
		public override void Up()
		{
			// Values are stored as text, such as '90' and 'false'. An UPDATE whose task or
			// parameter row is missing changes zero rows and raises no error.
			Execute.Sql(@"DECLARE 
		@TaskId nvarchar(100) = 'SCHEDULE_TASK_MAILBOXES_SPACE_REPORT',
		@TaskParameter_EmailAddressToNotify nvarchar(100) = 'EMAIL_ADDRESS_TO_NOTIFY',
		@TaskParameter_UsageTreshold nvarchar(100) = 'USAGE_THRESHOLD',
		@TaskParameter_IncludeAllMailboxes nvarchar(100) = 'INCLUDE_ALL_MAILBOXES'

UPDATE [dbo].[ScheduleTaskParameters]
SET DefaultValue = 'support@HostingCompany.com'
WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_EmailAddressToNotify
	
UPDATE [dbo].[ScheduleTaskParameters]
SET DefaultValue = '90'
WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_UsageTreshold

UPDATE [dbo].[ScheduleTaskParameters]
SET DefaultValue = 'false'
WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_IncludeAllMailboxes");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
