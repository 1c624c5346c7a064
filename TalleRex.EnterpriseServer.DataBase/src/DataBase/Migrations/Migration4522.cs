/*
 * Adds the Boolean NOT_ESCALATE_AFTER_HOURS parameter, default 'false', at order 23 to
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC, unless the task already has it.
 */
using FluentMigrator;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4522, "User Story 13331: [Telrivan] After Hours - don't pass tickets from Scheduled Task")]
	public class Migration4522 : Migration
	{
		public override void Up()
		{
			// The INSERT names no columns, so its five values fill ScheduleTaskParameters in table
			// column order. That order must be TaskID, ParameterID, DataTypeID, DefaultValue,
			// ParameterOrder.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 23)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
