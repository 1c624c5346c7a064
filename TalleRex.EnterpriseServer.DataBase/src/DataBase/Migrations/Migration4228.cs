/*
 * Adds a Boolean parameter, ENABLE_CREATING_CONNECTWISE_TICKETS with default 'false', to the
 * SCHEDULE_TASK_MAILBOXES_SPACE_REPORT scheduled task, and only when that task and parameter pair
 * is not already stored.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4228, "#6654 - Add Enable Creating Connectwise Tickets setting for Mailbox Space Report")]
    public class Migration4228 : Migration
    {
        public override void Up()
        {
            // The INSERT lists no columns, so its five values map to ScheduleTaskParameters by
            // column position. A change to that table's column order or column count would break
            // this statement.
            Execute.Sql(@"
DECLARE
    @TaskId nvarchar(100) = 'SCHEDULE_TASK_MAILBOXES_SPACE_REPORT',
    @TaskParameter_EnableCreatingConnectwiseTickets nvarchar(100) = 'ENABLE_CREATING_CONNECTWISE_TICKETS'

--insert new task parameters
    IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_EnableCreatingConnectwiseTickets)
    BEGIN
        INSERT INTO [dbo].[ScheduleTaskParameters]
        VALUES(@TaskId, @TaskParameter_EnableCreatingConnectwiseTickets, 'Boolean', 'false', 1)
    END
    GO
");
        }

        public override void Down()
        {
        }
    }
}
