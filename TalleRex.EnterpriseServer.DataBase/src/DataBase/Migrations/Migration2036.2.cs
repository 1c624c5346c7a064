/*
 * Registers the SCHEDULE_TASK_SYNC_USERS_WITH_O365 scheduled task and its parameter definitions.
 * Each insert block is guarded by an existence check, so a rerun adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2036, "Sync users with O365 task")]
    public class Migration2036 : Migration
    {
        public override void Up()
        {
            // TaskType holds an assembly-qualified type name, made of the class's full name plus
            // the assembly name after the comma, and RoleID is 0. The parameter batch checks for
            // any parameter row of this task, so if even one exists, none of the four are
            // inserted. The ParameterOrder values are 1, 2, 3 and 5.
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
            // Down is unsupported, so reverting throws.
            throw new System.NotSupportedException();
        }
    }
}
