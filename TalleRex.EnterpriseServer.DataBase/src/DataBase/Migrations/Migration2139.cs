/*
 * Seeds data for two password reports. It rewrites the subject and bodies of the existing
 * max-password-age report letter owned by user 1. It also registers a password-never-expires
 * report task with its parameter, its letter settings and its ASP.NET view control. The UPDATEs
 * only change rows that already exist and do nothing if none match. Each INSERT sits behind an IF
 * NOT EXISTS check, so running the script again adds no duplicate rows.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2139L, "#1215 Max Password Age report, #1214 Password never expires report")]
    public class Migration2139 : Migration
    {
        /// <summary>
        /// Both body templates store the same text: a heading followed by #Name# placeholder
        /// tokens, one for each password policy setting. Everything inside the quotes is saved
        /// exactly as written, including the line breaks and leading spaces of this verbatim
        /// string, so reindenting the code changes the stored letter.
        /// </summary>
        public override void Up()
        {
            // The task row ties its TaskID to a type name given as 'Type, Assembly', with RoleID
            // 1. The letter check only tests whether any row exists under
            // PasswordNeverExpiresUsersReportTaskLetter for user 1. If even one such row is
            // present, none of the six properties (CC, From, HtmlBody, Priority, Subject,
            // TextBody) are inserted. In the same way, the parameter check and the view check test
            // only the TaskID.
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
        

        public override void Down()
        {
            
        }
    }
}
