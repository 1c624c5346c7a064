/*
 * Adds the DiagnoseBundleTask scheduler task with one integer BUNDLE_ID parameter, inserting each
 * row only if it is absent, and cannot be rolled back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Registers the one-time bundle diagnosis scheduler task and its
/// parameter; the rows are only added when missing.
/// </summary>
[Migration(4964, "#17122 Register the one-time bundle diagnosis scheduler task")]
public class Migration4964 : Migration
{
    public override void Up()
    {
        // Each insert has its own existence check, so a task that is already partly registered
        // only gets its missing row; BUNDLE_ID defaults to '0' and comes first with ParameterOrder
        // 1.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_DIAGNOSE_BUNDLE')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_DIAGNOSE_BUNDLE', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.DiagnoseBundleTask, TalleRex.EnterpriseServer.Code', 0);
END
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_DIAGNOSE_BUNDLE' AND ParameterID = 'BUNDLE_ID')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_DIAGNOSE_BUNDLE', 'BUNDLE_ID', 'Integer', '0', 1);
END
GO
");
    }

    public override void Down()
    {
        // Rolling back throws, so the registered rows stay in place.
        throw new NotSupportedException();
    }
}
