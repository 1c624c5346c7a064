/*
 * Adds LIST_ID and LIST_NAME parameters, ordered 2 and 3, to the sync task registered by migration
 * 2027, skipping either one that already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2031, "Add Mailchimp Sync task parameters")]
    public class Migration2031 : Migration
    {
        public override void Up()
        {
            // Both parameters are Strings defaulting to NULL, matching EMAIL_ADDRESS_TO_NOTIFY at
            // order 1.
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
