/*
 * Adds two columns to SchedulingGroups, each only when information_schema shows it is missing: a
 * nullable ntext GroupTasks and a RouteAll bit that defaults to 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4355, "#12669 [Telrivan -> Scheduling Groups] Specific tasks for a group")]
    public class Migration4355 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'GroupTasks')
BEGIN
	ALTER TABLE SchedulingGroups ADD GroupTasks ntext NULL
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'RouteAll')
BEGIN
    ALTER TABLE SchedulingGroups ADD RouteAll BIT NOT NULL DEFAULT 0;
END
GO
");
        }

        public override void Down()
        {
            // Down always throws, so this migration cannot be rolled back.
            throw new System.NotSupportedException();
        }
    }
}
