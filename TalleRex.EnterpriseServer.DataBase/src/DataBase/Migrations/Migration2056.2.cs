/*
 * Registers the SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS schedule task. It adds the task
 * row, which names the .NET type that runs it, one String parameter EMAIL_ADDRESS_TO_NOTIFY with a
 * NULL default, and the ASP.NET control path used to show its settings.
 */
using FluentMigrator;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2056, "SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS")]
    public class Migration2056 : Migration
    {
        public override void Up()
        {

            // Each insert is guarded by IF NOT EXISTS, so a rerun, or a database that already
            // holds any of these rows, leaves the existing rows as they are. TaskType uses the
            // assembly-qualified form 'Namespace.Type, Assembly'.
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
            // Removing the inserted rows is not implemented, so a rollback past 2056 throws here.
            throw new NotSupportedException();
        }
    }
}
