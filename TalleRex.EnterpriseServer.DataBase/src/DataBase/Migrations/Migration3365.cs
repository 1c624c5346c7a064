/*
 * Registers a new DISABLE_EQUIPMENT_MAILBOXES parameter for the mailbox accounts maintenance
 * scheduled task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3365, "#9857: Equipment mailbox account maintenance")]
public class Migration3365 : Migration
{
	public override void Up()
	{
		// The default is stored as the string 'false' with type 'Boolean', and ParameterOrder 6
		// sets the parameter's position. The existence check on task and parameter prevents a
		// duplicate row on rerun.
		Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE' and ParameterID='DISABLE_EQUIPMENT_MAILBOXES')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', 'DISABLE_EQUIPMENT_MAILBOXES', 'Boolean', 'false', 6);
END
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
