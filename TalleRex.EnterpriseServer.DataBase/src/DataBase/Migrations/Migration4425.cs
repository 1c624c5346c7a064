/*
 * Adds four subgroup routing columns to SchedulingGroups: an IsSubgroup flag and three nullable
 * integer columns. Each ALTER is wrapped in an information_schema check, so a rerun skips any
 * column that already exists.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    [Migration(4425, "#13055: [Telrivan] Add Subgroup Routing Support to Scheduling Groups")]
    public class Migration4425 : Migration
    {
        public override void Up()
        {
            // IsSubgroup is NOT NULL with default 0, so existing groups get 0. The three INT
            // columns start as null, and no foreign key is declared on them. The existence check
            // matches on table name only, not on schema.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'IsSubgroup')
BEGIN
    ALTER TABLE SchedulingGroups ADD IsSubgroup BIT NOT NULL DEFAULT 0
END
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'DefaultSubgroupId')
BEGIN
    ALTER TABLE SchedulingGroups ADD DefaultSubgroupId INT NULL
END
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SubgroupForSchedulingPriorityId')
BEGIN
    ALTER TABLE SchedulingGroups ADD SubgroupForSchedulingPriorityId INT NULL
END
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SubgroupForImmediateWorkPriorityId')
BEGIN
    ALTER TABLE SchedulingGroups ADD SubgroupForImmediateWorkPriorityId INT NULL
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
