/*
 * Adds INITIATOR_EMAIL to SCHEDULE_TASK_CHANGE_O365_LICENSES. It also registers
 * SCHEDULE_TASK_ASSIGN_O365_LICENSE with five parameters and gives the report task from
 * Migration0041 its EMAIL_ADDRESS_TO_NOTIFY parameter.
 */
using FluentMigrator;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(42, "Task for Multi-action Assign License, etc.")]
    public class Migration0042 : Migration
    {
        public override void Up()
        {
            // The two single-parameter inserts are guarded by TaskID plus ParameterID, so they are
            // added even when those tasks already have other parameters. All five parameters of
            // the assign task share one guard on TaskID only. If any parameter exists for that
            // task, none of the five is inserted. Otherwise they go in together with
            // ParameterOrder 1 to 5, ending with INITIATOR_EMAIL. The assign task is registered
            // with RoleID 0, while the other tasks here use 1.
            this.Execute.Sql(
                @"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CHANGE_O365_LICENSES' AND ParameterID='INITIATOR_EMAIL')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CHANGE_O365_LICENSES', 'INITIATOR_EMAIL', 'String', null, 6);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ASSIGN_O365_LICENSE')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'TalleRex.EnterpriseServer.AssignO365LicenseTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_ASSIGN_O365_LICENSE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'ITEM_ID', 'Int', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'SELECTED_USER_ID', 'Int', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'LICENSE_SERIALIZED', 'String', null, 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'ACCOUNT_IDS_SERIALIZED', 'String', null, 4);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_ASSIGN_O365_LICENSE', 'INITIATOR_EMAIL', 'String', null, 5);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO
");
        }

        public override void Down()
        {
            // None of these rows are removed on rollback.
            throw new NotSupportedException();
        }
    }
}
