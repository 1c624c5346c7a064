/*
 * Adds two parameters to the unified audit log report task: a keyword filter that defaults to
 * empty and a duplicate-removal switch that defaults to 'true'.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3200, "Unified Audit Log Report - Improvements (Item Field, Duplicates, search by words).")]
public class Migration3200 : Migration
{
	public override void Up()
	{
		// The trailing values 5 and 6 continue the sequence 1 to 4 used for the task's earlier
		// parameters. Each insert is skipped when a row with the same task and parameter ID
		// already exists.
		base.Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'FILTER_BY_KEYWORDS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'FILTER_BY_KEYWORDS', 'String', '', 5)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT' AND ParameterID = 'REMOVE_DUPLICATES')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', 'REMOVE_DUPLICATES', 'Boolean', 'true', 6)
END
GO");
    }

    public override void Down()
    {
    }
}
