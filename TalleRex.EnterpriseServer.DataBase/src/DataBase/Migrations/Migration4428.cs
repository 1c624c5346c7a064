/*
 * Adds an AssignOwnerIfExists flag to SchedulingGroups, but only when the column is missing.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4428, "User Story 13070: [Telrivan] After Hours SubGroup")]
    public class Migration4428 : Migration
    {
        public override void Up()
        {
            // Because the column is NOT NULL with default 0, every existing group gets 0 and a
            // rerun leaves the table unchanged.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AssignOwnerIfExists')
BEGIN
    ALTER TABLE SchedulingGroups ADD AssignOwnerIfExists BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
