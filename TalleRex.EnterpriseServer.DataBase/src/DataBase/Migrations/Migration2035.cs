/*
 * Replaces the single list pair of the SCHEDULE_TASK_MAILCHIMP_SYNC task with three numbered
 * lists, each holding an ID, a name and a Boolean use flag that defaults to the string 'false'.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2035, "Change Mailchimp sync task parameters")]
    public class Migration2035 : Migration
    {
		public override void Up()
        {
			// The delete block keys on LIST_ID alone: if LIST_ID exists, both LIST_ID and
			// LIST_NAME are removed, but a LIST_NAME row left without LIST_ID stays. The insert
			// block keys on LIST1_ID alone and adds all nine rows together. Rerunning after
			// success adds nothing, and a database that already holds LIST1_ID without the others
			// gets none of them. ParameterOrder rises by one from 2, so list n takes orders 3n-1,
			// 3n and 3n+1; list 2, for example, gets 5, 6 and 7. LIST1_ID and LIST1_NAME take
			// orders 2 and 3, the same orders the removed rows held.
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
        }
    }
}
