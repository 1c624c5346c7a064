/*
 * Adds an ORGANIZATION_ID String parameter, with no default value and order 2, to the FTP
 * inactivity scheduled task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4291, "#10327: [Account > Scheduled tasks] Add Scheduled task for FTP User Inactivity")]
    public class Migration4291 : Migration
    {
        public override void Up()
        {
            // The insert runs only when that task and parameter pair is absent, so a rerun adds no
            // duplicate.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_FTP_INACTIVITY' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_FTP_INACTIVITY', 'ORGANIZATION_ID', 'String', NULL, 2);
END
GO");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
