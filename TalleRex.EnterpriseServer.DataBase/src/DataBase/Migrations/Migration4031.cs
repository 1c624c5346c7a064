/*
 * Adds a String parameter EMAIL_ADDRESS_TO_NOTIFY, with a NULL default and order 1, to the
 * schedule task named in the insert. It is inserted only when that task lacks the parameter, and
 * Down does nothing, so a rollback leaves the row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4031, "#10611 Connectwise - Scheduled task to copy Tickets to Azure Search - Add Notifications")]
public class Migration4031 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CONNECT_WISE_TICKET' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END");
    }

    public override void Down()
    {
    }
}
