/*
 * Registers a report scheduled task with its settings control and three string parameters, and
 * seeds three mail settings for user 1. Each insert is guarded by an existence check so it happens
 * only once. Every step is a separate Execute.Sql call, and the calls run in the order written.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2029, "Belnetia Report Task")]
    public class Migration2029 : Migration
    {
        /// <summary>
        /// The task row is inserted first, ahead of the view configuration and the parameters that
        /// refer to its TaskID.
        /// </summary>
        public override void Up()
        {
            // ScheduleTasks
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_BELNETIA_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
    VALUES ('SCHEDULE_TASK_BELNETIA_REPORT','TalleRex.EnterpriseServer.BelnetiaReportTask, TalleRex.EnterpriseServer.Code', 1);
END
GO");
            //ScheduleTaskViewConfiguration
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_BELNETIA_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
    VALUES ('SCHEDULE_TASK_BELNETIA_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/BelnetiaReportTaskView.ascx');
END
GO");
            //ScheduleTaskParameters
            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'ADDITIONAL_TEXT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'ADDITIONAL_TEXT', 'String', '', 2);
END
GO");
            // EMAIL takes ParameterOrder 3, after ADDITIONAL_TEXT at 2, and like it defaults to an
            // empty string rather than NULL.
            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'EMAIL')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'EMAIL', 'String', '', 3);
END
GO");
            // ONLY_NO_CONTACT_AGENTS is stored as a String with an empty default and
            // ParameterOrder 4, the last of the three.
            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'ONLY_NO_CONTACT_AGENTS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'ONLY_NO_CONTACT_AGENTS', 'String', '', 4);
END
GO");
            //UserSettings
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'Priority')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'Priority', 'Normal');
END
GO");
            // These existence checks use LIKE with no wildcard characters, which acts as an
            // equality test here. They do not filter on UserID, so a matching row for any user
            // blocks the insert for user 1.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'Subject')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'Subject', 'Belnetia Report Letter');
END
GO");
            // Like Priority and Subject, the From setting is stored for UserID 1 under the same
            // SettingsName.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'From')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'From', 'support@hosting.example');
END
GO");
        }

        public override void Down()
        {
        }
    }
}
