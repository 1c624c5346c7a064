/*
 * Registers the unprotected domains report as a scheduled task and seeds the mail template it
 * sends. The script inserts the task type, its ASP.NET view control, an email-address parameter
 * and six UserSettings rows for user 1. Each of these is guarded by an existence check, so running
 * the script again adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2187, "#994. Spam Experts - report.")]
    public class Migration2187 : Migration
    {
        /// <summary>
        /// The inserts into ScheduleTasks, ScheduleTaskViewConfiguration and ScheduleTaskParameters
        /// list no columns, so their values must match each table's column order. The mail settings
        /// are checked only by SettingsName, so if any row with that name already exists, none of
        /// the six is added.
        /// </summary>
        public override void Up()
        {
            // The declared values are shared by every insert below. The TaskID ties the
            // ScheduleTasks, view configuration and parameter rows together, and role 1 limits the
            // task to administrators, as the inline comment states.
            Execute.Sql(@"--default paramters
DECLARE 
	--send report
	@TaskId nvarchar(100) = 'SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT',
	@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.UnprotectedDomainsReportTask, TalleRex.EnterpriseServer.Code',
	@TaskViewConfiguration nvarchar(100) = '~/DesktopModules/TalleRex/ScheduleTaskControls/UnprotectedDomainsReport.ascx',
	@TaskParameter_EmailAddressToNotify nvarchar(100) = 'EMAIL_ADDRESS_TO_NOTIFY',

	--general for schedules
	@RoleId int = 1, --RoleId=1 only for administrators
	@ConfigurationID nvarchar(100) = 'ASP_NET',
	@Environment nvarchar(100) = 'ASP.NET'


--insert new task types
IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
BEGIN
	INSERT INTO [dbo].[ScheduleTasks] 
	VALUES(@TaskId, @TaskType, @RoleId)
END

--insert new views configuration
IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskViewConfiguration] WHERE TaskID = @TaskId)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskViewConfiguration] 
	VALUES(@TaskId, @ConfigurationID, @Environment, @TaskViewConfiguration)
END

--insert new task parameters
IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_EmailAddressToNotify)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @TaskParameter_EmailAddressToNotify, 'String', '', 1)
END

--insert new mail settings
DECLARE @SettingsName nvarchar(50)='UnprotectedDomainsReportLetter'
IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName=@SettingsName)
BEGIN
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'CC', '');
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'From', 'support@HostingCompany.com');
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'HtmlBody', '<h3><strong>Unprotected Domains Report attached to message.</strong></h3>');
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'Priority', 'Normal');
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'Subject', 'Unprotected Domains Report');
		INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'TextBody', 'Unprotected Domains Report attached to message.');
END
GO");
        }

        public override void Down()
        {
        }
    }
}
