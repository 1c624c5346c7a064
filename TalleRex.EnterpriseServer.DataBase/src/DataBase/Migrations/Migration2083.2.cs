/*
 * Registers the scheduled task SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE in the database, with its
 * task type, role, default mail parameters and the control used to configure it. Each insert is
 * guarded by IF NOT EXISTS, so running the script again leaves existing rows and any edited values
 * as they are.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Version 2083 orders this migration after 2078, and FluentMigrator records it so it runs
    /// once.
    /// </summary>
    [Migration(2083, "ComponentsVersionCompareTask")]
    public class Migration2083 : Migration
    {
        /// <summary>
        /// The task row is inserted first, in its own GO batch, before the rows keyed on the same
        /// TaskID. ParameterOrder values 1 to 3 go to MAIL_FROM, MAIL_SUBJECT and MAIL_BODY.
        /// </summary>
        public override void Up()
        {
            // Task and view checks key on TaskID, and parameter checks key on TaskID plus
            // ParameterID, so this script adds each row at most once.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE')
BEGIN
INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'TalleRex.EnterpriseServer.ComponentsVersionCompareTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE' AND [ParameterID]= N'MAIL_FROM' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE', N'MAIL_FROM', N'String', N'help@mailer.example', 1)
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
        /// Down is empty, so rolling back leaves the task, its parameters and its view row in the
        /// database.
        /// </summary>
        public override void Down()
        {
        }
    }
}
