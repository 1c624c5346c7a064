/*
 * Adds a DISABLE_ALL_NOTIFICATIONS Boolean parameter with the value 'false' to the
 * CONNECT_WISE_INCIDENTS_SYNC scheduled task, but only when that task has no such parameter yet.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4062, "#10561. ConnectWiseSync - Test Mode. Disable all notifications")]
    public class Migration4062 : Migration
    {
        public override void Up()
        {
            // The INSERT has no column list, so its five values fill the table's columns by
            // position.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_ALL_NOTIFICATIONS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_ALL_NOTIFICATIONS', 'Boolean', 'false', 12)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
