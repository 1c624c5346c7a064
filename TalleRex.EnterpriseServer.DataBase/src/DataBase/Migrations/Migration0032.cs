/*
 * Registers the scheduled task that changes O365 licenses, with role ID 0 and three parameters
 * without defaults: ITEM_ID and SELECTED_USER_ID as integers and ACTIONS_DATA_SERIALIZED as a
 * string.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(32, "Change O365 Licenses Scheduled Task")]
public class Migration0032 : Migration
{
    public override void Up()
    {
        // The parameter block checks for any parameter of the task rather than each one, so if
        // even one parameter row already exists none of the three is inserted.
        Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CHANGE_O365_LICENSES')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_LICENSES', 'TalleRex.EnterpriseServer.ChangeO365LicensesTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHANGE_O365_LICENSES')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_LICENSES', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_LICENSES', 'SELECTED_USER_ID', 'Int', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_LICENSES', 'ACTIONS_DATA_SERIALIZED', 'String', null, 3);
END
GO
");
    }

    public override void Down()
    {
    }
}
