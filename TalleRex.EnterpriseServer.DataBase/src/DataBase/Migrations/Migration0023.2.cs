/*
 * Migration 23 registers the SCHEDULE_TASK_IMPORT_AZURE_AD_USERS scheduled task and its
 * parameters. The task row names its implementing type as an assembly-qualified type string with
 * RoleID 0. Five parameters are added with ParameterOrder 1 to 5, all with a NULL default.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(23, "Import AAD Users Scheduled Task")]
    public class Migration0023 : Migration
    {
        public override void Up()
        {
            // Each block is guarded by a lookup on the task ID, so running the script again
            // inserts nothing. The parameter block is skipped if any parameter row for the task
            // exists, so a task with only some of its parameters is left as it is.
            Execute.Sql(
                @"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'TalleRex.EnterpriseServer.AzureADUsersImportTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'LOCATION_ID', 'Int', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'SERVICE_LEVEL_ID', 'Int', null, 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'SELECTED_USER_ID', 'Int', null, 4);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'EXCHANE_ACCOUNTS_SERIALIZED', 'String', null, 5);
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
