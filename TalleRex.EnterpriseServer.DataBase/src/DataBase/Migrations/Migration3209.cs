/*
 * Adds a Boolean NOT_MEETING_SLA parameter, defaulting to false at position 22, to the devices
 * report scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3209, "#4412: Devices Report - Update Status SLA Not Met changes. ")]
	public class Migration3209 : Migration
	{
		public override void Up()
		{
			// The existence check on task and parameter ID means a second run inserts no duplicate
			// row.
			Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'NOT_MEETING_SLA')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'NOT_MEETING_SLA', 'Boolean', 'false', 22);
END
GO");
		}
		public override void Down()
		{
		}
	}
}
