/*
 * Adds an EMAIL_ADDRESS_TO_NOTIFY parameter, typed String with an empty default, to the
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC scheduled task.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3306, "#8848. ConnectWise - Sync Contacts | Send email with failed elements during contacts sync.")]
    public class Migration3306 : Migration
    {
        public override void Up()
        {
            // The insert is skipped when the task already has this parameter. Its VALUES list
            // names no columns, so the five values fill the table's columns in their declared
            // order.
            Execute.Sql(@"-----------------------------------------------------------------------------------
-- Add ConnectWise Task params
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 4)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
