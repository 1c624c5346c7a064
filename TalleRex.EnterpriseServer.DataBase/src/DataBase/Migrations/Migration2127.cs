/*
 * Registers the max password age report as a schedule task. It adds the task row with the .NET
 * type to run, two task parameters, the letter settings for user 1 that make up the notification
 * mail, and the ASP.NET control that edits the task. Each block is guarded by IF NOT EXISTS and
 * ends with GO, so a rerun adds nothing already present.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2127 in the migration order; the text after it is only a label.
    /// </summary>
    [Migration(2127, "#1215 Max Password Age report")]
    public class Migration2127 : Migration
    {
        /// <summary>
        /// Down throws, so this migration cannot be rolled back.
        /// </summary>
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The parameter guard checks for any parameter of the task, so if either row exists,
            // neither is inserted again. Likewise, the settings guard checks only UserID 1 and the
            // setting name, not each property. MAX_PASSWORD_AGE defaults to 0. The HtmlBody and
            // TextBody templates carry the token #MAX_PASSWORD_AGE#, spelled like the parameter
            // ID. The TaskType string names a class and an assembly, so renaming either means
            // changing this row.
            Execute.Sql(@"
                IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	                VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'TalleRex.EnterpriseServer.OrganizationMaxPasswordAgeReportTask, TalleRex.EnterpriseServer.Code', 1);
                END
                GO
                IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MAX_PASSWORD_AGE', 'Int', 0, 1);
	                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	                VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'EMAIL_ADDRESSES_TO_NOTIFY', 'Int', 0, 1);
                END
                GO

                IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName='OrganizationMaxPasswordAgeReportTaskLetter')
                BEGIN
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'CC', '');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'From', 'support@HostingCompany.com');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'HtmlBody', '<h3><strong>Organizations max password age longer than #MAX_PASSWORD_AGE#</strong></h3>');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'Priority', 'Normal');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'Subject', 'Organizations max password age Report');
                  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'OrganizationMaxPasswordAgeReportTaskLetter', 'TextBody', 'Organizations max password age longer than #MAX_PASSWORD_AGE# Report attached to message.');
                END
                GO
                IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT')
                BEGIN
	                INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ASP_NET', 'ASP.NET', 
	                '~/DesktopModules/TalleRex/ScheduleTaskControls/MaxPasswordAgeView.ascx');
                END
                GO
                ");
        }
    }
}
