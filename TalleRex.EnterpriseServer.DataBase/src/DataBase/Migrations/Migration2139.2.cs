/*
 * Updates report e-mail templates and registers a scheduled report in the database for version
 * 2139. Up runs one SQL script. It first rewrites the subject and both bodies of an existing
 * letter setting owned by user 1. It then adds a schedule task, its parameter, six letter settings
 * and a view configuration for a second report. Each insert is guarded by an existence check, so a
 * re-run adds no duplicates, and the GO lines split the script into batches that run one after
 * another.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by this version number and records it once applied, so the
    /// runner applies Up once per database; the text is only a description.
    /// </summary>
    [Migration(2139, "#1215 Max Password Age report, #1214 Password never expires report")]
    public class Migration2139 : Migration
    {
        /// <summary>
        /// Empty, so rolling back version 2139 leaves every updated and inserted row in place.
        /// </summary>
        public override void Down()
        {
        }

        /// <summary>
        /// The three UPDATEs change only rows that already exist; where user 1 has no matching
        /// Subject, TextBody or HtmlBody row, nothing is written. Both body values sit in a
        /// verbatim string that spans source lines, so each stored value keeps the line breaks and
        /// the leading spaces of those lines between its #...# tokens. The six letter settings
        /// share one check on SettingsName, so if any row with that name already exists, none of
        /// the six are inserted. The task, parameter and view configuration rows each have their
        /// own check on TaskID.
        /// </summary>
        public override void Up()
        {
            //Max Password Reports.
            Execute.Sql(@"
				UPDATE dbo.UserSettings SET PropertyValue='Password Policy Report' where UserID = 1 AND SettingsName='OrganizationMaxPasswordAgeReportTaskLetter' AND PropertyName='Subject'
				UPDATE dbo.UserSettings SET PropertyValue='Password Policy Report #MinimumLength#
                #MaximumLength#
                #EnforcePasswordHistory#
                #NotificationDays#
                #MaxPasswordAge#
                #MinPasswordAge#
                #SendPasswordChangeNotification#
                #EnableLockoutSettings#
                #AccountLockoutDuration#
                #AccountLockoutThreshold#
                #ResetAccountLockoutCounterAfter#
                #EnablePasswordComplexity#
                #UppercaseLetters#
                #Numbers#
                #NonAlphanumericSymbols#' where UserID = 1 AND SettingsName='OrganizationMaxPasswordAgeReportTaskLetter' AND PropertyName='TextBody'
				
                UPDATE dbo.UserSettings SET PropertyValue='Password Policy Report #MinimumLength#
                #MaximumLength#
                #EnforcePasswordHistory#
                #NotificationDays#
                #MaxPasswordAge#
                #MinPasswordAge#
                #SendPasswordChangeNotification#
                #EnableLockoutSettings#
                #AccountLockoutDuration#
                #AccountLockoutThreshold#
                #ResetAccountLockoutCounterAfter#
                #EnablePasswordComplexity#
                #UppercaseLetters#
                #Numbers#
                #NonAlphanumericSymbols#' where UserID = 1 AND SettingsName='OrganizationMaxPasswordAgeReportTaskLetter' AND PropertyName='HtmlBody'

                SELECT * FROM dbo.ScheduleTasks WHERE TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' 
                IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	                VALUES ('SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT', 'TalleRex.EnterpriseServer.UsersPasswordNeverExpiresReportTask, TalleRex.EnterpriseServer.Code', 1);
                END
                GO
				   IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT', 'EMAIL_ADDRESSES_TO_NOTIFY', 'Int', 0, 1);
                END
                GO
				
                IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName='PasswordNeverExpiresUsersReportTaskLetter')
                BEGIN
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'CC', '');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'From', 'support@HostingCompany.com');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'HtmlBody', '<h3><strong>Password never expires users</strong></h3>');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'Priority', 'Normal');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'Subject', 'Password never expires users report');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'PasswordNeverExpiresUsersReportTaskLetter', 'TextBody', 'Password never expires users');
                END
				 IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_USERS_PASSWORD_NEVER_EXPIRES_REPORT', 'ASP_NET', 'ASP.NET', 
	                '~/DesktopModules/TalleRex/ScheduleTaskControls/PasswordNeverExpiresUsersView.ascx');
                END
                GO");
        }
    }
}
