/*
 * Adds the Boolean SHOW_DRIVE_INFO parameter, with default 'false' at position 12, to the devices
 * report schedule task. The NOT EXISTS check keeps a rerun from inserting it twice.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(9, "Add Show Drive info parameter")]
	public class Migration0009 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID='SHOW_DRIVE_INFO')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'SHOW_DRIVE_INFO', 'Boolean', 'false', 12);
            END
            GO");
		}

		public override void Down()
		{
		}
	}
}
