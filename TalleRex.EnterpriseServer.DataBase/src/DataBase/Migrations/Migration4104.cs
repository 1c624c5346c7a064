/*
 * Adds a RESYNC_OPEN_TICKETS Boolean parameter, defaulting to 'false', to one scheduled ticket
 * task.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4104, "#11481 Telrivan - Ticket Resync Scheduled Task")]
    public class Migration4104 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The IF NOT EXISTS guard makes a rerun harmless. The INSERT names no columns, so its
            // five values must follow the table's column order.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'RESYNC_OPEN_TICKETS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'RESYNC_OPEN_TICKETS', 'Boolean', 'false', 1)
END
            ");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
