/*
 * Adds the SYNC_TICKET_STOP_DATE parameter of type 'DateTime' to SCHEDULE_TASK_CONNECT_WISE_TICKET
 * unless that pair already exists. VALUES has no column list, so it depends on the column order of
 * ScheduleTaskParameters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4247, "#11661 [Telrivan] Add Sync Stop Date as Optional Setting to the Sync Task")]
    public class Migration4247 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'SYNC_TICKET_STOP_DATE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'SYNC_TICKET_STOP_DATE', 'DateTime', NULL, 1)
END
            ");
        }
        public override void Down()
        {
        }
    }
}
