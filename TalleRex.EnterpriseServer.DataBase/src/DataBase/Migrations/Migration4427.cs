/*
 * Adds a nullable integer DefaultAfterHoursSubgroup column to SchedulingGroups only when it is not
 * already there, so a rerun changes nothing and existing rows get null.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4427, "User Story 13070: [Telrivan] After Hours SubGroup")]
    public class Migration4427 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'DefaultAfterHoursSubgroup')
BEGIN
    ALTER TABLE SchedulingGroups ADD DefaultAfterHoursSubgroup INT NULL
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
