/*
 * Renames connector sync schedules by swapping the prefix: the 27-character 'Integrations
 * Connector Sync' is cut off and 'Connectors Sync' prepended, so 'Integrations Connector Sync - A'
 * becomes 'Connectors Sync - A'. Rollback changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4928, "Rename connector sync schedules from Integrations to Connectors")]
    public class Migration4928 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE dbo.Schedule
SET ScheduleName = 'Connectors Sync' + SUBSTRING(ScheduleName, LEN('Integrations Connector Sync') + 1, 4000)
WHERE TaskID = 'SCHEDULE_TASK_CONNECTOR_SYNC'
  AND ScheduleName LIKE 'Integrations Connector Sync%'
GO
");
        }

        public override void Down()
        {
        }
    }
}
