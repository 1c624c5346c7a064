/*
 * Adds a non-null SkillBasedOwnerAssignment bit to SchedulingGroups, so every existing group gets
 * 0 from the default.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4631, "Add SkillBasedOwnerAssignment column to SchedulingGroups table")]
    public class Migration4631 : Migration
    {
        public override void Up()
        {
            // The information_schema check skips the add when the column already exists, so
            // running it again does nothing.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SkillBasedOwnerAssignment')
BEGIN
    ALTER TABLE SchedulingGroups ADD SkillBasedOwnerAssignment BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
