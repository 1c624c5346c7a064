/*
 * Registers a new scheduled task by adding one row to ScheduleTasks and six parameter rows for it
 * to ScheduleTaskParameters, all through one raw SQL script run from Up. Each insert is guarded by
 * IF NOT EXISTS on its key, so rows already present are left alone and the script still runs
 * against a database that has some of them. Down throws, so the migration cannot be rolled back.
 */
using System;
using System.Threading.Tasks;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so 4338 runs after every
    /// lower-numbered migration and before 4339.
    /// </summary>
    [Migration(4338, "#12459, [Account > Scheduled Task] Create a new Scheduled Task - Scheduled Tasks Report")]
    public class Migration4338 : Migration
    {
        public override void Up()
        {
            // The task row stores an assembly-qualified type name ("Type, Assembly") that must
            // match the task class. The first two inserts give no column list and so depend on the
            // table's column order. The rest name TaskID, ParameterID, DataTypeID, DefaultValue
            // and ParameterOrder, numbering the parameters 1 to 6.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_SCHEDULED_TASKS_REPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ScheduledTasksReportTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'ORGANIZATION_ID', 'String', NULL, 2);
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'INCLUDE_ERRORS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'INCLUDE_ERRORS', 'Boolean', 'True', 3);
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'INCLUDE_WARNINGS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'INCLUDE_WARNINGS', 'Boolean', 'False', 4);
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'INCLUDE_INFOS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'INCLUDE_INFOS', 'Boolean', 'False', 5);
END
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_SCHEDULED_TASKS_REPORT' AND ParameterID = 'DAYS_BEFORE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_SCHEDULED_TASKS_REPORT', 'DAYS_BEFORE', 'Integer', 0, 6);
END
GO");
        }
        public override void Down()
        {
            // Any rollback that reaches this version stops with this exception.
            throw new NotSupportedException();
        }
    }
}
