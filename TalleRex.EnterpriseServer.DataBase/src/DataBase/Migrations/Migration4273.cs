/*
 * Registers a scheduled task type for FTP inactivity together with its one EMAIL_ADDRESS_TO_NOTIFY
 * parameter, each inserted only if its key is not yet present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4273, "#10327: [Account > Scheduled tasks] Add Scheduled task for FTP User Inactivity")]
    public class Migration4273 : Migration
    {
        public override void Up()
        {
            // The INSERTs have no column lists, so the values must match the tables' column order.
            // The parameter is a String with an empty default. The NOT EXISTS guards keep a rerun
            // from adding duplicate rows.
            Execute.Sql(
@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_FTP_INACTIVITY')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_FTP_INACTIVITY', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.FtpInactivityTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_FTP_INACTIVITY' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_FTP_INACTIVITY', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
GO"
            );
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
