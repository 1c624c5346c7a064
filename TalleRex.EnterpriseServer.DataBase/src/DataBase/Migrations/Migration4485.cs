/*
 * Registers the scheduler task type for the Azure device group sync and its two String parameters,
 * ORGANIZATION_ID and DEVICE_TEMPLATE_ID, with NULL defaults.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Runner;
using Microsoft.Data.SqlClient;



namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4485, "#13271, [Device Settings] Simplify Intune Management with Automated Device Groups")]
    public class Migration4485 : Migration
    {
        public override void Up()
        {
            // Each insert has its own IF NOT EXISTS guard, so a database that holds the task but
            // lacks either parameter receives only the missing rows, and running this again adds
            // nothing. ParameterOrder 1 and 2 set the order of the two parameters.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureDevicesGroupSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC', 'ORGANIZATION_ID', 'String', NULL, 1);
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC' AND ParameterID = 'DEVICE_TEMPLATE_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC', 'DEVICE_TEMPLATE_ID', 'String', NULL, 2);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
