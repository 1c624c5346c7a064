/*
 * Registers SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED with its ASP.NET view control and three
 * parameters. NUMBER_OF_DAYS defaults to 180, and SOURCE_NAME and TASK_NAME default to empty
 * strings. The task and view rows are inserted only if absent. Each parameter is inserted if
 * absent; otherwise its DefaultValue is reset.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2283, "Adds ability to schedule removal of distinct types from Audit Log")]
public class Migration2283 : Migration
{
    public override void Up()
    {
        // Parameter orders here are 1 to 3, but the update branches change only DefaultValue, so
        // an existing row keeps its ParameterOrder. Migration 2286 repeats this registration and
        // moves these three parameters to orders 4 to 6.
        Execute.Sql("""

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
        BEGIN
        INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'TalleRex.EnterpriseServer.CleanAuditLogAdvTask, TalleRex.EnterpriseServer.Code', 1)
        END
        GO

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
        BEGIN
        INSERT [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Environment], [Description]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'ASP_NET', N'ASP.NET', N'~/DesktopModules/TalleRex/ScheduleTaskControls/CleanAuditLogAdvanced.ascx')
        END
        GO

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'NUMBER_OF_DAYS' )
        BEGIN
        	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'NUMBER_OF_DAYS', N'INT', 180, 1)
        END
        ELSE
        BEGIN
        	UPDATE [dbo].[ScheduleTaskParameters]
            SET [DefaultValue] = 180
        	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'NUMBER_OF_DAYS'
        END
        GO 

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'SOURCE_NAME' )
        BEGIN
        	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'SOURCE_NAME', N'STRING', '', 2)
        END
        ELSE
        BEGIN
        	UPDATE [dbo].[ScheduleTaskParameters]
            SET [DefaultValue] = ''
        	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'SOURCE_NAME'
        END
        GO 

        IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'TASK_NAME' )
        BEGIN
        	INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED', N'TASK_NAME', N'STRING', '', 3)
        END
        ELSE
        BEGIN
        	UPDATE [dbo].[ScheduleTaskParameters]
            SET [DefaultValue] = ''
        	WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED' AND [ParameterID]= N'TASK_NAME'
        END
        GO 

        """);
    }

    /// <summary>
    /// Down runs no statements, so a rollback leaves the task, view and parameter rows in place.
    /// </summary>
    public override void Down()
    {
    }
}
