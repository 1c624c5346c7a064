/*
 * Registers a scheduled task type and its seven parameter definitions in the ScheduleTasks and
 * ScheduleTaskParameters tables when the migration is applied. Up sends the whole script through
 * Execute.Sql. Its two guarded blocks run as separate batches split at the GO lines, so the task
 * row is in place before its parameters are added.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2079L, "Create personal folder Scheduled Task")]
	public class Migration2079 : Migration
	{
		public override void Up()
		{
			// Each block is guarded by IF NOT EXISTS, so running the script again adds nothing
			// twice. The parameter guard looks for any row with this TaskID, so if even one
			// exists, none of the seven inserts run. ParameterOrder numbers them 1 to 7, and every
			// DefaultValue is null.
			this.Execute.Sql(@"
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

		public override void Down()
		{
		}
	}
}
