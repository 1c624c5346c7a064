/*
 * Registers the task SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT with RoleID 3, then its three
 * parameters, then its ASP.NET view control, which reuses OrganizationUsersReport.ascx. Each block
 * is skipped when rows for the task already exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4671, "Register MESG report scheduled task")]
    public class Migration4671 : Migration
    {
        public override void Up()
        {
            // The parameter block checks for any parameter row of the task, so if even one exists,
            // none of the three are added. Its INSERTs name no columns, so values are matched to
            // the table's columns by position. EMAIL gets NULL as its default, ORGANIZATION_ID an
            // empty string, and REMOVE_SCHEDULE_AFTER_EXECUTION 'false'. Each GO ends a batch, so
            // the three blocks run one after another.
            Execute.Sql(@"
IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTasks
    WHERE TaskID = 'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES (
        'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT',
        'TalleRex.EnterpriseServer.Code.SchedulerTasks.ExchangeOnlineMesgReportTask, TalleRex.EnterpriseServer.Code',
        3);
END
GO

IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTaskParameters
    WHERE TaskID = 'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters
    VALUES (
        'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT',
        'EMAIL', 'String', null, 1);
    INSERT INTO dbo.ScheduleTaskParameters
    VALUES (
        'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT',
        'ORGANIZATION_ID', 'String', '', 2);
    INSERT INTO dbo.ScheduleTaskParameters
    VALUES (
        'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT',
        'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean',
        'false', 3);
END
GO

IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTaskViewConfiguration
    WHERE TaskID = 'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskViewConfiguration
        (TaskID, ConfigurationID, Environment, Description)
    VALUES (
        'SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT',
        'ASP_NET', 'ASP.NET',
        '~/DesktopModules/TalleRex/ScheduleTaskControls/OrganizationUsersReport.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
