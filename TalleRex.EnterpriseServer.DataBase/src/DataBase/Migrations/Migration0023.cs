/*
 * Registers the scheduled task SCHEDULE_TASK_IMPORT_AZURE_AD_USERS and its five parameters. Each
 * batch first checks for existing rows, so rerunning the script adds nothing twice.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(23, "Import AAD Users Scheduled Task")]
    public class Migration0023 : Migration
    {
        public override void Up()
        {
            // TaskType holds an assembly-qualified name, the type and then the assembly, separated
            // by a comma. The parameter guard tests for any row of this task, so if even one
            // parameter exists, none of the five is inserted. ParameterOrder runs from 1 to 5,
            // every DefaultValue is NULL, and the first four parameters are Int while the last is
            // String.
            Execute.Sql(@"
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
        }
    }
}
