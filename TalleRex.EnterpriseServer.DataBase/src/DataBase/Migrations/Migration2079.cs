/*
 * Registers the scheduled task SCHEDULE_TASK_CREATE_PERSONAL_FOLDER in dbo.ScheduleTasks and gives
 * it seven parameters in dbo.ScheduleTaskParameters. The parameters are numbered 1 to 7 in
 * ParameterOrder, and none has a default value. Existence checks let the script be rerun without
 * adding duplicate rows.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2079 sets where this migration falls in the sequence that FluentMigrator applies.
    /// </summary>
    [Migration(2079, "Create personal folder Scheduled Task")]
        public class Migration2079 : Migration
    {
        public override void Up()
        {
            // The parameter block is guarded only by TaskID, so it inserts all seven rows or none.
            // If even FOLDER_SIZE alone already exists for the task, the other six are not added.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CREATE_PERSONAL_FOLDER')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'TalleRex.EnterpriseServer.CreatePersonalFolderTask, TalleRex.EnterpriseServer.Code', 0);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CREATE_PERSONAL_FOLDER')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'FOLDER_SIZE', 'String', null, 1);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'FOLDER_QUOTA_TYPE', 'Boolean', null, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'USER_ID', 'Integer', null, 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'ITEM_ID', 'Integer', null, 4);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'FOLDER_NAME', 'String', null, 5);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'FOLDER_EXIST', 'Boolean', null, 6);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'INITIATOR_ID', 'Integer', null, 7);
END
GO
");
        }

        /// <summary>
        /// Down runs no SQL, so rolling back past 2079 leaves the task and its parameters in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
