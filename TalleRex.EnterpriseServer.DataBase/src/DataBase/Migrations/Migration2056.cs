/*
 * Registers the SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS scheduled task with its task row
 * and one String parameter for the notification address. The task row carries an
 * assembly-qualified type name and RoleID 1. It also adds an ASP.NET view control.
 */
using System;
using Migration = FluentMigrator.Migration;
namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(2056L, "SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS")]
public class Migration2056 : Migration
{
    public override void Up()
    {
        // Each insert is guarded by IF NOT EXISTS, so rerunning adds only the rows still missing.
        // The address default is NULL, so it stays unset until configured. The view check looks at
        // TaskID alone, so any existing view row for the task blocks this one.
        Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS', 
	'TalleRex.EnterpriseServer.QmthReportNotCompliantAccountsTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS' and ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', NULL, 1);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) VALUES ('SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS', 'ASP_NET', 'ASP.NET', 
	'~/DesktopModules/TalleRex/ScheduleTaskControls/QmthReportNotCompliantAccountsTaskView.ascx');
END
GO
");
    }

    public override void Down()
    {
        // Rollback is not supported.
        throw new NotImplementedException();
    }
}
