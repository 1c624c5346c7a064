/*
 * Registers the SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS task with RoleID 0 and three parameters: an
 * Int ITEM_ID, then ACTIONS_DATA_SERIALIZED and INITIATOR_EMAIL as strings, all with NULL defaults
 * and orders 1 to 3.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2040, "Change O365 Service Plans task")]
    public class Migration2040 : Migration
    {
        public override void Up()
        {
            // As in Migration2036, the parameter guard tests TaskID alone, so one existing
            // parameter row for this task blocks all three inserts. Unlike Migration2029, no
            // ScheduleTaskViewConfiguration row is added.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'TalleRex.EnterpriseServer.ChangeO365ServicePlansTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'ACTIONS_DATA_SERIALIZED', 'String', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS', 'INITIATOR_EMAIL', 'String', null, 3);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
