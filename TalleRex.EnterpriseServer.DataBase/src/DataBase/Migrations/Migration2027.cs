/*
 * Registers the Mailchimp sync schedule task, one string parameter for a notification address, and
 * the ASP.NET control that shows the task. Each of the three inserts has its own existence check,
 * so running Up again adds only the rows that are still missing and leaves existing ones
 * untouched.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2027, "Mailchimp Sync task")]
    public class Migration2027 : Migration
    {
        public override void Up()
        {
            // All three rows share the same TaskID string. The parameter row has no default value
            // (NULL) and ParameterOrder 1.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 
	'TalleRex.EnterpriseServer.MailchimpSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_MAILCHIMP_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_MAILCHIMP_SYNC', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/MailchimpSyncView.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
