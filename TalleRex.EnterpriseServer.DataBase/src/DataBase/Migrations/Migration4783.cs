/*
 * Registers one scheduled task type in ScheduleTasks by its assembly-qualified class name. It then
 * seeds the task's five parameters in ScheduleTaskParameters: a source customer ID, a destination
 * customer ID, and flags for copying passwords, copying notes and removing the data from the
 * source. Every insert is guarded by IF NOT EXISTS on its key, so running the script again adds no
 * duplicates.
 */
using System;
using TalleRex.EnterpriseServer.Code;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// US14520: schedule task to copy data between customers.
	/// </summary>
	[MigrationAttribute(4783, "US14520: Add 'Copy Data Between Customers' scheduled task and its parameters")]
	public class Migration4783 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// The parameter inserts have no column list, so their five values must match the
			// table's column count and order. The customer IDs are typed Integer with default '0'.
			// COPY_PASSWORDS and COPY_NOTES default to 'true', and REMOVE_FROM_SOURCE defaults to
			// 'false'. All defaults are stored as text.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS')
BEGIN
    INSERT INTO ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.CopyDataBetweenCustomersTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS' AND ParameterID = 'SOURCE_CUSTOMER_ID')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'SOURCE_CUSTOMER_ID', 'Integer', '0', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS' AND ParameterID = 'DESTINATION_CUSTOMER_ID')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'DESTINATION_CUSTOMER_ID', 'Integer', '0', 2)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS' AND ParameterID = 'COPY_PASSWORDS')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'COPY_PASSWORDS', 'Boolean', 'true', 3)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS' AND ParameterID = 'COPY_NOTES')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'COPY_NOTES', 'Boolean', 'true', 4)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS' AND ParameterID = 'REMOVE_FROM_SOURCE')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS', 'REMOVE_FROM_SOURCE', 'Boolean', 'false', 5)
END
GO");
		}

		/// <summary>
		/// Has no rollback: the rows added by Up stay in place, and the exception makes a
		/// migrate-down run stop here.
		/// </summary>
		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
