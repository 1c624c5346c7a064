/*
 * Adds LIST_ID and LIST_NAME parameters to the SCHEDULE_TASK_MAILCHIMP_SYNC task. Both are
 * string-typed with NULL defaults at orders 2 and 3, and each is skipped when its own TaskID and
 * ParameterID pair is already present.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2031, "Add Mailchimp Sync task parameters")]
    public class Migration2031 : Migration
    {
		public override void Up()
        {
			// Both guarded inserts share one Execute.Sql call and are split into batches by GO.
			// Migration2035 later deletes these two rows.
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST_ID', 'String', NULL, 2);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'LIST_NAME')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'LIST_NAME', 'String', NULL, 3);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
