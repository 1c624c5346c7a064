/*
 * Registers the SharePoint Online permission report as a scheduled task with three parameters. It
 * then moves existing schedules off the task ID ending in _REPORT_REPORT and removes that ID's
 * parameter and task rows.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;
	using System;

	/// <summary>
	/// [SharePoint Online  > SharePoint Online Sites] SharePoint Online Sites – Send Site Collection Permissions Report by Email
	/// </summary>
	[Migration(4575, "#13488: [SharePoint Online  > SharePoint Online Sites] SharePoint Online Sites – Send Site Collection Permissions Report by Email")]
	public class Migration4575 : Migration
	{
		public override void Up()
		{
			// Order matters here. The new task row is inserted before the UPDATE, so schedules are
			// pointed at an ID that already exists. Schedule rows are moved before the old ID's
			// rows are deleted, and the old parameters are deleted before the task row they belong
			// to. The inserts are guarded, and once the old ID is gone the cleanup statements
			// match nothing, so a rerun changes nothing. The parameters are ORGANIZATION_ID
			// (Integer, default 0, order 0), EMAIL (String, order 1) and
			// REMOVE_SCHEDULE_AFTER_EXECUTION (Boolean, default false, order 2).
			this.Execute.Sql(@"

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.SharePointOnlinePermReportTask, TalleRex.EnterpriseServer.Code', 0);
END
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT' AND ParameterID = 'ORGANIZATION_ID')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT', 'ORGANIZATION_ID', 'Integer', '0', 0);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT' AND ParameterID = 'EMAIL')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT', 'EMAIL', 'String', '', 1);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT' AND ParameterID = 'REMOVE_SCHEDULE_AFTER_EXECUTION')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT', 'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean', 'false', 2);
GO

UPDATE Schedule SET TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT' WHERE TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT'
GO
DELETE FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT'
GO
DELETE FROM ScheduleTasks WHERE TaskID='SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT_REPORT'
GO
                ");
		}

		/// <summary>
		/// Down makes no change, so a rollback neither removes the new task nor restores the old
		/// task ID.
		/// </summary>
		public override void Down()
		{
		}
	}
}
