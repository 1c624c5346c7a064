/*
 * Registers the scheduled task for the Windows agent policy report and then its three parameters:
 * a notify address, an organization ID and a scheduled flag. Up adds the task before the
 * parameters, and every insert sits behind its own existence check, so a rerun adds nothing twice.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4585, "#13542, [Device Settings] Windows Agent Policy Report: Download, Schedule, and Email Delivery")]
    public class Migration4585 : Migration
    {
        public override void Up()
        {
            AddWindowsAgentPolicyReportTask();
            AddTaskParameters();
        }

        private void AddWindowsAgentPolicyReportTask()
        {
            // The INSERT names no columns, so its four values must follow the physical column
            // order of ScheduleTasks: task ID, type name, then two numeric values.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.WindowsAgentPolicyReportTask, TalleRex.EnterpriseServer.Code', 1, 0)
END
GO
");
        }

        private void AddTaskParameters()
        {
            // Each parameter is checked by its TaskID and ParameterID pair, so after a partly
            // applied run only the missing rows are added. ParameterOrder runs 1, 2, 3, and
            // SCHEDULED defaults to 'True'.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT', 'ORGANIZATION_ID', 'String', NULL, 2);
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT' AND ParameterID = 'SCHEDULED')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT', 'SCHEDULED', 'Boolean', 'True', 3);
END
");
        }

        public override void Down()
        {
        }
    }
}
