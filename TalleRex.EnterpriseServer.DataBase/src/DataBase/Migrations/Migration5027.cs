using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // The Run device diagnostics action of a scheduling group: a switch and a diagnostics level, both defaulting to 0.
    [Migration(5027, "Scheduling Groups: Run device diagnostics action")]
    public class Migration5027 : Migration
    {
        /// <summary>
        /// Both checks go by column name, so running this again on a table that already has the
        /// columns does nothing.
        /// </summary>
        public override void Up()
        {
            // NOT NULL DEFAULT 0 fills every existing group with 0, so the switch starts off.
            // Rollback leaves both columns in place.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'RunDeviceDiagnostics')
BEGIN
    ALTER TABLE SchedulingGroups ADD RunDeviceDiagnostics BIT NOT NULL DEFAULT 0
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'DeviceDiagnosticsLevel')
BEGIN
    ALTER TABLE SchedulingGroups ADD DeviceDiagnosticsLevel INT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
