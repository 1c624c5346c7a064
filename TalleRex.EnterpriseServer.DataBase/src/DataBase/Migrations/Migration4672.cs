/*
 * Registers the task SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT with RoleID 1, two parameters and
 * the EmptyView.ascx control. Each block is skipped when rows for the task already exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4672, "#13628: Register Azure Consented Apps Report scheduled task")]
    public class Migration4672 : Migration
    {
        public override void Up()
        {
            // The parameter check matches any row of the task, so both parameters are added
            // together or not at all. Their INSERTs name no columns and rely on column position.
            // EMAIL_ADDRESS_TO_NOTIFY defaults to an empty string. ORGANIZATION_ITEM_ID defaults
            // to '0' with DataTypeID 'Int', which Migration4673 later changes to 'Integer'.
            Execute.Sql(@"
IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTasks
    WHERE TaskID = 'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES (
        'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT',
        'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.ConsentedAppsReportTask, TalleRex.EnterpriseServer.Code',
        1);
END
GO

IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTaskParameters
    WHERE TaskID = 'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters
    VALUES (
        'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT',
        'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1);
    INSERT INTO dbo.ScheduleTaskParameters
    VALUES (
        'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT',
        'ORGANIZATION_ITEM_ID', 'Int', '0', 2);
END
GO

IF NOT EXISTS (
    SELECT * FROM dbo.ScheduleTaskViewConfiguration
    WHERE TaskID = 'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT')
BEGIN
    INSERT INTO dbo.ScheduleTaskViewConfiguration
        (TaskID, ConfigurationID, Environment, Description)
    VALUES (
        'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT',
        'ASP_NET', 'ASP.NET',
        '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
