/*
 * Registers one parameter row for a scheduled incident sync task in ScheduleTaskParameters,
 * holding the strings 'Integer' and '2' and the number 22.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4429, "#13069. [Scheduled Tasks -> ConnectWise Sync] \"Days to Collect\" setting. ")]
    public class Migration4429 : Migration
    {
        public override void Up()
        {
            // The insert is skipped when a row with the same TaskID and ParameterID already
            // exists, so rerunning does not duplicate it. The VALUES list names no columns, so its
            // five values must match the table's column order.
            Execute.Sql(@"-----------------------------------------------------------------------------------
-- ConnectWise Scheduler updates
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'GET_INCIDENTS_WITHIN_LAST_X_DAYS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'GET_INCIDENTS_WITHIN_LAST_X_DAYS', 'Integer', '2', 22)
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
