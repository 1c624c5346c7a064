/*
 * Adds the TICKET_QUEUE parameter, typed 'Integer' with default '0', to a schedule task's
 * parameter list, but only when that task and parameter pair is not already stored.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4205, "#11661 Telrivan - SLA Calculation API")]
    public class Migration4205 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'TICKET_QUEUE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'TICKET_QUEUE', 'Integer', '0', 1)
END
            ");
        }

        /// <summary>
        /// Rollback is refused by throwing NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
