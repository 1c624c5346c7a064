/*
 * Adds a Boolean parameter with default 'true' and order 21 to a scheduled task, unless the task
 * already has it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4415, "#12950. [Scheduled Tasks > ConnectWise Sync] Fix ConnectWise Sync Email Report Logic Based on Selected Sync Options")]
	public class Migration4415 : Migration
	{
		public override void Up()
		{
			// The INSERT has no column list, so its values map by position and need the table's
			// columns in this order.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_EMPTY_NOTIFICATIONS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_EMPTY_NOTIFICATIONS', 'Boolean', 'true', 21)
END
GO");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
