/*
 * Changes the parameters of the SCHEDULE_TASK_MAILCHIMP_SYNC scheduled task from one list to three
 * numbered list slots. The script runs as two GO-separated batches: the first removes the old
 * LIST_ID and LIST_NAME rows, and the second adds nine new rows. Each batch is guarded by an
 * existence check, so running it again changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2035, "Change Mailchimp sync task parameters")]
    public class Migration2035 : Migration
    {
        public override void Up()
        {
            // LIST_NAME is deleted only inside the LIST_ID existence check, so a LIST_NAME row
            // with no LIST_ID row is kept. The insert batch tests only for LIST1_ID: if that row
            // exists, none of the nine rows are added. Each slot gets an ID and a NAME (both
            // String with a null default) and a USE flag (Boolean, default 'false').
            // ParameterOrder runs from 2 to 10, three per slot; for example, LIST2_USE gets 7.
            Execute.Sql(@"
IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST_ID')
BEGIN
	DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST_ID'	
	DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST_NAME'	
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST1_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST1_ID', 'String', NULL, 2);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST1_NAME', 'String', NULL, 3);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST1_USE', 'Boolean', 'false', 4);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST2_ID', 'String', NULL, 5);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST2_NAME', 'String', NULL, 6);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST2_USE', 'Boolean', 'false', 7);

	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST3_ID', 'String', NULL, 8);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST3_NAME', 'String', NULL, 9);
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST3_USE', 'Boolean', 'false', 10);
END
GO
");
        }

        public override void Down()
        {
            // Down is unsupported, so stepping below version 2035 throws.
            throw new System.NotSupportedException();
        }
    }
}
