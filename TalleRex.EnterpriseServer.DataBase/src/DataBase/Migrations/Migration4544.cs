/*
 * Registers the scheduled task that emails a SharePoint Online site collection permissions report,
 * storing its handler as an assembly-qualified type name with RoleID 0, and adds its three
 * parameters. Each insert has its own existence check, so rows already present are kept and only
 * missing ones are added.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4544, "#13488: [SharePoint Online  > SharePoint Online Sites] SharePoint Online Sites – Send Site Collection Permissions Report by Email")]
    public class Migration4544 : Migration
    {
        public override void Up()
        {
            // The parameters are ORGANIZATION_ID (Integer, default 0), EMAIL (String) and
            // REMOVE_SCHEDULE_AFTER_EXECUTION (Boolean, default false) at positions 0, 1 and 2.
            // The GO lines run the task insert and each guarded parameter insert as separate
            // batches.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.SharePointOnlinePermReportTask, TalleRex.EnterpriseServer.Code', 0);
END
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT' AND ParameterID = 'ORGANIZATION_ID')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT', 'ORGANIZATION_ID', 'Integer', '0', 0);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT' AND ParameterID = 'EMAIL')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT', 'EMAIL', 'String', '', 1);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT' AND ParameterID = 'REMOVE_SCHEDULE_AFTER_EXECUTION')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT', 'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean', 'false', 2);
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
