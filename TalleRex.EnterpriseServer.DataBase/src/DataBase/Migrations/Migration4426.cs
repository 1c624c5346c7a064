/*
 * Adds two columns to SchedulingGroups, each only if it is missing and each in its own batch: a
 * nullable integer SubgroupForAfterHours and an AddAsResource flag.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4426, "User Story 13070: [Telrivan] After Hours SubGroup")]
    public class Migration4426 : Migration
    {
        public override void Up()
        {
            // AddAsResource is NOT NULL with default 0, so every existing row is filled with 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SubgroupForAfterHours')
BEGIN
    ALTER TABLE SchedulingGroups ADD SubgroupForAfterHours INT NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AddAsResource')
BEGIN
    ALTER TABLE SchedulingGroups ADD AddAsResource BIT NOT NULL DEFAULT 0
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
