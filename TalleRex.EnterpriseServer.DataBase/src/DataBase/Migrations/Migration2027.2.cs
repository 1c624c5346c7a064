/*
 * Registers a scheduled sync task, its notification e-mail parameter and its ASP.NET settings
 * control. Each insert is skipped when a matching row already exists, so the script can run again
 * without duplicates.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so migration 2031, which adds
    /// more parameters to this TaskID, always runs after this one.
    /// </summary>
    [Migration(2027, "Mailchimp Sync task")]
    public class Migration2027 : Migration
    {
        public override void Up()
        {
            // The notification parameter gets a NULL DefaultValue and ParameterOrder 1, and
            // migration 2031 continues the numbering with 2 and 3.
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
