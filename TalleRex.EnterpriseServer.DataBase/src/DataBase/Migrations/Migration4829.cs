/*
 * Adds a nullable NVARCHAR(MAX) TestModeActions column to SchedulingGroups, skipping the ALTER
 * when information_schema already lists it, so existing groups read NULL and reruns change
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4829, "#14347. [Telrivan] Per-checkbox test mode for the Scheduling Group Processor")]
    public class Migration4829 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'TestModeActions')
BEGIN
    ALTER TABLE SchedulingGroups ADD TestModeActions NVARCHAR(MAX) NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
