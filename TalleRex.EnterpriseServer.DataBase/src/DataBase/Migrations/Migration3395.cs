/*
 * Adds an integer parameter, defaulting to 0 at order 11, to the Exchange Online mailbox export
 * schedule task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3395, "#10594 - Mailbox archiving by Graph API")]
	public class Migration3395 : Migration
	{
		public override void Up()
		{
			// The IF NOT EXISTS guard keeps a rerun from inserting a duplicate row for this task
			// and parameter.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX' AND ParameterID='MAILBOX_READ_WAY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', 'MAILBOX_READ_WAY', 'Integer', '0', 11);
END
GO
");
		}

		/// <summary>
		/// Down is empty, so rolling back leaves the row in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
