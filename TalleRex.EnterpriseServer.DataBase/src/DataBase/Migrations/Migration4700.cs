/*
 * Removes the SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT scheduled task together with every row
 * that points at it, and renames or deletes the related mail template entries in UserSettings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4700, "#13628: Consolidate Consented Apps into Expiration Report, rename mail template")]
public class Migration4700 : Migration
{
    public override void Up()
    {
        // Schedules, view configuration and parameters are deleted before the ScheduleTasks row,
        // so nothing still refers to the task when it is removed. The rename and the template
        // deletion touch different PropertyName values, so their relative order does not matter.
        Execute.Sql(@"
-- Remove consented apps scheduled task
-- (delete orphaned schedules first)
DELETE s FROM dbo.Schedule s
INNER JOIN dbo.ScheduleTasks st
    ON s.TaskID = st.TaskID
WHERE st.TaskID =
    'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT'
GO

DELETE FROM dbo.ScheduleTaskViewConfiguration
WHERE TaskID =
    'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT'
GO

DELETE FROM dbo.ScheduleTaskParameters
WHERE TaskID =
    'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT'
GO

DELETE FROM dbo.ScheduleTasks
WHERE TaskID =
    'SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT'
GO

-- Rename mail template:
-- AzureAppsExpirationReportLetter
--   -> AzureAppsReportLetter
UPDATE dbo.UserSettings
SET PropertyName = 'AzureAppsReportLetter'
WHERE PropertyName =
    'AzureAppsExpirationReportLetter'
GO

-- Remove consented apps mail template
DELETE FROM dbo.UserSettings
WHERE PropertyName =
    'AzureConsentedAppsReportLetter'
GO
");
    }

    public override void Down()
    {
    }
}
