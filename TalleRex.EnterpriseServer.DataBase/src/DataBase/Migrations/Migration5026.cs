/*
 * Up deletes the matching SystemSettings rows, and Down is empty, so a rollback does not restore
 * them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // The retired telemetry Internal API key is removed from SystemSettings.
    [Migration(5026, "Epic 18292 S6: remove the retired telemetry Internal API key")]
    public class Migration5026 : Migration
    {
        public override void Up()
        {
            // A rerun is harmless, because with no match the DELETE removes nothing.
            Execute.Sql(@"
DELETE FROM [dbo].[SystemSettings]
WHERE [SettingsName] = N'TelemetrySettings' AND [PropertyName] = N'InternalApiKey';
");
        }

        public override void Down()
        {
        }
    }
}
