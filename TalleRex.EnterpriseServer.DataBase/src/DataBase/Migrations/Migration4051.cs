/*
 * Adds a String parameter EMAIL_ADDRESS_TO_NOTIFY, with ParameterOrder 16, to the
 * SCHEDULE_TASK_MOS_O365_USER_SYNC scheduled task. The IF NOT EXISTS check on task and parameter
 * ID keeps a rerun from inserting a duplicate row, and Down throws, so the change is one-way.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4051, "#11137: Enhance 'Azure: AAD Synchronization' Scheduled Task with Recipient Email Field")]
public class Migration4051: Migration
{
	// language=SQL
	private const string Sql = @"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MOS_O365_USER_SYNC' AND ParameterID='EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MOS_O365_USER_SYNC', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 16);
END
GO
";

    public override void Up()
    {
        Execute.Sql(Sql);
    }

    public override void Down()
    {
        throw new NotSupportedException();
    }
}
