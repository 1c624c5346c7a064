/*
 * Registers the unified audit log report scheduler task: its type name, its view control and four
 * parameters. Each insert is guarded by an existence check, so running the script again adds
 * nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3197, "#4088. Unified Audit Log Report. Added new scheduler task")]
public class Migration3197 : Migration
{
	public override void Up()
	{
		// The INSERTs give no column list, so each VALUES tuple must match the column order of its
		// table exactly. The defaults stored are an empty notify address, a look-back window of 7
		// days, a search interval of 600 minutes and an empty operations filter. The task row and
		// the view row are checked only by TaskId, so an existing task keeps its current type
		// name.
		base.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.UnifiedAuditLogReportTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/UnifiedAuditLogReportTaskView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'GET_DATA_START_WITHIN_LAST_X_DAYS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'GET_DATA_START_WITHIN_LAST_X_DAYS', 'Integer', '7', 2)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'SEARCH_INVTERVAL_MINUTES')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'SEARCH_INVTERVAL_MINUTES', 'Integer', '600', 3)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'FILTER_BY_OPERATIONS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'FILTER_BY_OPERATIONS', 'String', '', 4)
END
GO");
	}

    public override void Down()
    {
    }
}
