/*
 * Registers a Boolean DELETE_USER_PASSWORDS parameter, with default 'false' and order 19, for the
 * SCHEDULE_TASK_DELETE_USER task; the NOT EXISTS check keeps a rerun from inserting a second row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4224, "#11531. Add Delete user passwords option to Delete user form")]
	public class Migration4224 : Migration
	{
		public override void Up()
		{
			Execute.Sql("\r\n"
			+ "IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DELETE_USER' AND ParameterID='DELETE_USER_PASSWORDS')\r\n"
			+ "BEGIN\r\n"
			+ "	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) \r\n"
			+ "	VALUES ('SCHEDULE_TASK_DELETE_USER', 'DELETE_USER_PASSWORDS', 'Boolean', 'false', 19);\r\n"
			+ "END\r\n"
			+ "GO\r\n");
		}

		public override void Down()
		{
		}
	}
}
