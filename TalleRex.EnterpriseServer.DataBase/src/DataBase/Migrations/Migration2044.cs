/*
 * Registers the SCHEDULE_TASK_QMTH_PROGRAM_REPORT task with RoleID 1, its single
 * EMAIL_ADDRESS_TO_NOTIFY string parameter at order 1, and the ASP.NET control that edits it.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2044, "QMTH Report Task")]
    public class Migration2044 : Migration
    {
        public override void Up()
        {
            // Each of the three inserts sits under its own guard and GO batch. The parameter guard
            // checks TaskID and ParameterID together, unlike the TaskID-only guards in
            // Migration2036 and Migration2040, so other parameters for this task would not block
            // it.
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
