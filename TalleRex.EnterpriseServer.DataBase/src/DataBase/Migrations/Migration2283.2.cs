/*
 * Registers the SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED scheduled task with its ASP.NET view
 * control and three parameters: NUMBER_OF_DAYS, SOURCE_NAME and TASK_NAME. The task and view rows
 * are inserted only when absent. Each parameter is inserted when missing, or otherwise has its
 * default reset.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2283, "Adds ability to schedule removal of distinct types from Audit Log")]
    public class Migration2283 : Migration
    {
        public override void Up()
        {
            // The parameter blocks work differently from the task blocks. An existing parameter
            // row gets DefaultValue overwritten with 180 or an empty string, but its DataTypeID
            // and ParameterOrder stay as they were. Example: a NUMBER_OF_DAYS row with default 90
            // holds 180 after Up, while a missing SOURCE_NAME row is inserted at order 2.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED')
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
");
        }

        /// <summary>
        /// Down throws, so rolling back past version 2283 fails.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
