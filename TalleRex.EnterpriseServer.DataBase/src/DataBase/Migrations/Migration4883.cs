using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Add-on schedules are named per task only, so two
    // customers' Connector Sync rows both read "Integrations Connector Sync" and the
    // scheduler's Configure(said) cannot tell them apart. Name each connector sync
    // schedule per customer - same per-package pattern the Online Backup schedules use
    // ("Backup Controller Schedule for 'CustomerA'"). Existing rows are renamed to carry
    // the customer's org service item name; JobScheduleManager apply-on-edit renames the
    // TaskScheduler record on the agent, which keys the registered task by ScheduleName.
    [Migration(4883, "Name connector sync schedules per customer")]
    public class Migration4883 : Migration
    {
        /// <summary>
        /// Only rows still carrying the generic name are renamed, so a re-run changes nothing and
        /// names already edited are left alone.
        /// </summary>
        public override void Up()
        {
            // The CROSS APPLY drops any schedule whose package has no item of type 29, so that
            // schedule keeps the generic name. When there are several items, the lowest ItemID
            // wins. Doubled quotes produce literal quotes, for example: Integrations Connector
            // Sync for 'CustomerA'.
            Execute.Sql(
@"
UPDATE s
SET ScheduleName = 'Integrations Connector Sync for ''' + o.ItemName + ''''
FROM dbo.Schedule AS s
CROSS APPLY (
    SELECT TOP 1 si.ItemName
    FROM dbo.ServiceItems AS si
    WHERE si.PackageID = s.PackageID AND si.ItemTypeID = 29
    ORDER BY si.ItemID
) AS o
WHERE s.TaskID = 'SCHEDULE_TASK_CONNECTOR_SYNC'
  AND s.ScheduleName = 'Integrations Connector Sync'
GO
");
        }

        public override void Down()
        {
        }
    }
}
