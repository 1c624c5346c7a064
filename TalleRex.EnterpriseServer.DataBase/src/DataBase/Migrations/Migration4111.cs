/*
 * Registers three new parameters for the mailbox accounts maintenance schedule task: an enforce
 * flag, a service level ID and a service level name, at ParameterOrder 8 to 10.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4111, "#11145: Extending Mailbox maintenance task")]
public class Migration4111 : Migration
{
	public override void Up()
	{
		// Only ENFORCE_SERVICE_LEVEL is tested, so its presence alone decides whether all three
		// rows are inserted. Defaults are stored as text, for example 'false' for the Boolean and
		// '0' for the Integer.
		Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE' AND ParameterID='ENFORCE_SERVICE_LEVEL')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', 'ENFORCE_SERVICE_LEVEL', 'Boolean', 'false', 8);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', 'SERVICE_LEVEL_ID', 'Integer', '0', 9);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', 'SERVICE_LEVEL_NAME', 'String', '', 10);
END
GO
");
	}

    public override void Down()
    {
    }
}
