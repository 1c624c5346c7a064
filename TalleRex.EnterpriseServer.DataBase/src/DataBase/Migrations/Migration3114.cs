/*
 * Registers a scheduled task in three tables: a ScheduleTasks row mapping its task id to a .NET
 * type name, a view-configuration row pointing at its ASP.NET control, and an
 * EMAIL_ADDRESS_TO_NOTIFY string parameter whose default is empty.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3114, "#3182: Scheduled Task report - find empty distribution lists for exchange and exchange online")]
    public class Migration3114 : Migration
    {
        public override void Up()
        {
			// Each insert is guarded by IF NOT EXISTS on its key, so a rerun adds no duplicates.
			// The VALUES lists are positional, so they depend on each table's column order.
			Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'TalleRex.EnterpriseServer.EmptyDistributionListsReportTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyDistributionListsReportTaskView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_EMPTY_DISTRIBUTION_LISTS_REPORT', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END
");
        }

        /// <summary>
        /// Down has no undo script, so a rollback reaching this version fails.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
