/*
 * Registers SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE as a scheduled task with three string mail
 * parameters, MAIL_FROM, MAIL_SUBJECT and MAIL_BODY, each with a default value. It also adds an
 * ASP.NET view configuration that points to a user control. Every insert is its own batch, guarded
 * by an existence check on its own key.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2083, "ComponentsVersionCompareTask")]
    public class Migration2083 : Migration
    {
        public override void Up()
        {
            // Each parameter is checked by TaskID and ParameterID, so a rerun inserts only the
            // missing ones and never overwrites an existing DefaultValue. If MAIL_SUBJECT already
            // holds custom text, it stays, and MAIL_FROM and MAIL_BODY are added with orders 1 and
            // 3. The N prefixes make the literals nvarchar.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE')
BEGIN
INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'TalleRex.EnterpriseServer.ComponentsVersionCompareTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE' AND [ParameterID]= N'MAIL_FROM' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'MAIL_FROM', N'String', N'help@support.example', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE' AND [ParameterID]= N'MAIL_SUBJECT' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'MAIL_SUBJECT', N'String', N'Some of your TalleRex components are older than others', 2)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE' AND [ParameterID]= N'MAIL_BODY' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'MAIL_BODY', N'String', N'Warning! Some of your TalleRex components are older than others. Check it from Update Dashboard and upgrade all servers to the same version to avoid system errors.', 3)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE')
BEGIN
INSERT [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Environment], [Description]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'ASP_NET', N'ASP.NET', N'~/DesktopModules/TalleRex/ScheduleTaskControls/ComponentsVersionCompare.ascx')
END
GO

            ");
        }

        /// <summary>
        /// Down runs no SQL, so rolling back leaves the task, its parameters and its view
        /// configuration in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
