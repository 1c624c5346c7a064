/*
 * Registers the SCHEDULE_TASK_SYNC_USERS_WITH_O365 task with RoleID 0 and four parameters: an Int
 * ITEM_ID, a Boolean SYNC_STATUS defaulting to 'false', and two string parameters with NULL
 * defaults.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2036, "Sync users with O365 task")]
    public class Migration2036 : Migration
    {
        public override void Up()
        {
            // The parameter guard checks TaskID only, so any existing parameter row for this task
            // skips all four inserts. The task insert and the parameter inserts are separate
            // batches, so either can run while the other is skipped.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SYNC_USERS_WITH_O365')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_SYNC_USERS_WITH_O365', 'TalleRex.EnterpriseServer.SyncUsersWithO365Task, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_SYNC_USERS_WITH_O365')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SYNC_USERS_WITH_O365', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SYNC_USERS_WITH_O365', 'SYNC_STATUS', 'Boolean', 'false', 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SYNC_USERS_WITH_O365', 'ACCOUNT_IDS_SERIALIZED', 'String', null, 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SYNC_USERS_WITH_O365', 'INITIATOR_EMAIL', 'String', null, 5);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
