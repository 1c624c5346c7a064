/*
 * Registers the weekly timesheet lock reminder as a scheduled task by adding one row each to
 * ScheduleTasks, ScheduleTaskParameters and ScheduleTaskViewConfiguration, all keyed by the same
 * TaskID. Each insert is guarded by an existence check, so a rerun adds nothing.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// TimeSheet - Locked weeks – Email reminder
	/// Registers the Weekly Timesheet Lock Reminder scheduled task
	/// </summary>
	[FluentMigrator.Migration(4570, "[#13574] Register Weekly Timesheet Lock Reminder scheduled task")]
	public class Migration4570 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// TaskType holds an assembly-qualified type name (full class name, then assembly), so
			// moving or renaming the task class means changing this string too. EMAIL_ADDRESSES is
			// a String parameter with no default and order 1. The view-configuration check looks
			// only at TaskID, so any existing configuration row for this task blocks the insert.
			this.Execute.Sql(@"-- Register the Weekly Timesheet Lock Reminder scheduled task

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = 'SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER')
BEGIN
    INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID])
    VALUES ('SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.WeeklyTimesheetLockReminderTask, TalleRex.EnterpriseServer.Code', 3);
END
GO

-- Register task parameters

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = 'SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER' AND [ParameterID] = 'EMAIL_ADDRESSES')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES ('SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER', 'EMAIL_ADDRESSES', 'String', NULL, 1);
END
GO

-- Register task view configuration (for UI)

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = 'SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskViewConfiguration] ([TaskID], [ConfigurationID], [Description], [Environment])
    VALUES ('SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER', 'ASP_NET', 'Weekly Timesheet Lock Reminder', 'ASP.NET');
END
GO");
		}

		/// <summary>
		/// Down makes no change, so the task rows stay after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
