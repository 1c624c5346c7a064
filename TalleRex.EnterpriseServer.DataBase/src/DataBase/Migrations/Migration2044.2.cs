/*
 * Registers the scheduled task SCHEDULE_TASK_QMTH_PROGRAM_REPORT with its task-type string, an
 * EMAIL_ADDRESS_TO_NOTIFY string parameter and an ASP_NET view control path.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2044, "QMTH Report Task")]
    public class Migration2044 : Migration
    {
        public override void Up()
        {
            // Each insert has its own NOT EXISTS check, so a rerun adds no duplicates, and any
            // missing row is still added when the others exist. The task row goes in before the
            // parameter and view rows that share its TaskID. The parameter defaults to NULL at
            // order 1.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 
	'TalleRex.EnterpriseServer.QmthProgramReportTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_QMTH_PROGRAM_REPORT', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/QmthProgramReportTaskView.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
