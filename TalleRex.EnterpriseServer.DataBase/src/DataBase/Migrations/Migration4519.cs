/*
 * Adds the AssignOwnerWithinBusinessHours flag to SchedulingGroups when the column is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4519, "Add AssignOwnerWithinBusinessHours column to SchedulingGroups table")]
    public class Migration4519 : Migration
    {
        public override void Up()
        {
            // NOT NULL with DEFAULT 0 fills every existing row with 0, which is what lets the
            // column be added to a table that already has data.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AssignOwnerWithinBusinessHours')
BEGIN
    ALTER TABLE SchedulingGroups ADD AssignOwnerWithinBusinessHours BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
