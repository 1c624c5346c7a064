/*
 * Adds two Boolean parameters, both defaulting to 'false', to the
 * SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC scheduled task. Each is inserted only when its task
 * and parameter pair is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4234, "#8851: ConnectWise - Sync Contacts. TwoWay Sync beetween Sites and Locations - 2")]
    public class Migration4234 : Migration
    {
        public override void Up()
        {
            // The VALUES rely on the column order of ScheduleTaskParameters because no columns are
            // listed. The two checks are independent, so a database that already holds one of the
            // parameters still gains the other.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'ADD_NEW_SITES_FROM_CW')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'ADD_NEW_SITES_FROM_CW', 'Boolean', 'false', 15)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'ADD_NEW_SITES_FROM_CW_WITH_ACTIVE_CONTACT_ONLY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'ADD_NEW_SITES_FROM_CW_WITH_ACTIVE_CONTACT_ONLY', 'Boolean', 'false', 16)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
