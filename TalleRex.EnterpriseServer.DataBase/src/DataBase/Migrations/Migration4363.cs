/*
 * Adds the ResolutionNoteIfClosed bit column to SchedulingGroups, but only when the column is not
 * already present.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4363, "#12669 [Telrivan -> Scheduling Groups] Validation for task")]
    public class Migration4363 : Migration
    {
        public override void Up()
        {
            // NOT NULL with DEFAULT 0 fills every existing group with 0, so the add succeeds on a
            // populated table.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ResolutionNoteIfClosed')
BEGIN
    ALTER TABLE SchedulingGroups ADD ResolutionNoteIfClosed BIT NOT NULL DEFAULT 0;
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
