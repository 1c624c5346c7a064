/*
 * Adds two Boolean parameters, USE_ALTERNATIVE_INDEX and CLOSE_CHILD_TICKETS, both defaulting to
 * 'false', to the same schedule task. Each insert has its own guard, so a rerun adds only
 * whichever one is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4210, "#11736 [Telrivan] Add Alternative Index option to Ticket Sync Task")]
    public class Migration4210 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'USE_ALTERNATIVE_INDEX')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'USE_ALTERNATIVE_INDEX', 'Boolean', 'false', 1)
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'CLOSE_CHILD_TICKETS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'CLOSE_CHILD_TICKETS', 'Boolean', 'false', 1)
END
            ");
        }

        /// <summary>
        /// This step is one-way, because Down always throws.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
