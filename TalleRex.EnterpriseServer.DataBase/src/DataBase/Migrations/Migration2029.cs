/*
 * Seeds the rows a scheduled report task needs: the task row naming the .NET type to load, the
 * ASP.NET control that edits it, three string parameters, and three mail settings for user 1. Each
 * statement runs in its own Execute.Sql call, so a statement whose row already exists does not
 * stop the ones after it.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Registers the Belnetia report scheduled task, its view control, its parameters and default
    /// mail settings. Each insert is guarded by an existence check, so rerunning the migration adds
    /// no duplicate rows.
    /// </summary>
    [Migration(2029, "Belnetia Report Task")]
    public class Migration2029 : Migration
    {
        public override void Up()
        {
            // TaskType holds an assembly-qualified name, with the type before the comma and its
            // assembly after it. RoleID here is 1, while the tasks added in Migration2036 and
            // Migration2040 use 0.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_BELNETIA_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
    VALUES ('SCHEDULE_TASK_BELNETIA_REPORT','TalleRex.EnterpriseServer.BelnetiaReportTask, TalleRex.EnterpriseServer.Code', 1);
END
GO");

            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_BELNETIA_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
    VALUES ('SCHEDULE_TASK_BELNETIA_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/BelnetiaReportTaskView.ascx');
END
GO");

            // ParameterOrder runs 2, 3, 4 across the three parameters. Each guard tests TaskID and
            // ParameterID together, so an existing EMAIL row does not block ADDITIONAL_TEXT.
            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'ADDITIONAL_TEXT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'ADDITIONAL_TEXT', 'String', '', 2);
END
GO");

            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'EMAIL')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'EMAIL', 'String', '', 3);
END
GO");

            Execute.Sql(@"
IF NOT EXISTS(select * from dbo.ScheduleTaskParameters where TaskID = 'SCHEDULE_TASK_BELNETIA_REPORT' and ParameterID = 'ONLY_NO_CONTACT_AGENTS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters(TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES('SCHEDULE_TASK_BELNETIA_REPORT', 'ONLY_NO_CONTACT_AGENTS', 'String', '', 4);
END
GO");

            // LIKE with no % or _ in the pattern compares whole values, so here it acts as an
            // equality test under the column's collation.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'Priority')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'Priority', 'Normal');
END
GO");

            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'Subject')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'Subject', 'Belnetia Report Letter');
END
GO");

            // The guard ignores UserID, so a From row under this settings name for any user
            // suppresses the insert for user 1.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM [dbo].UserSettings WHERE SettingsName like 'BelnetiaReport' AND PropertyName like 'From')
BEGIN
    INSERT INTO dbo.UserSettings(UserID, SettingsName, PropertyName, PropertyValue)
    VALUES(1, 'BelnetiaReport', 'From', 'support@hostingcompany.com');
END
GO");
        }

        public override void Down()
        {
        }
    }
}
