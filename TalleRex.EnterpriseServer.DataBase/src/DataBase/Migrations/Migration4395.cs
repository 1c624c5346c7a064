/*
 * Adds six columns to SchedulingGroups: three status names of up to 100 characters, two ntext
 * priority lists and a ResolutionNoteIfClosed flag. Each column is added under its own existence
 * check and in its own batch, so a partly applied run can be repeated and only the missing columns
 * are added.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4395, "#12866: [Settings > Policies > Scheduling groups Policy] Add an options if \"Route all unmatched Tasks to this Group\" is checked")]
    public class Migration4395 : Migration
    {
        public override void Up()
        {
            // ResolutionNoteIfClosed is BIT NOT NULL DEFAULT 0, so SQL Server sets every existing
            // row to 0 when the column is added; the other five columns start as NULL. The
            // PendingStatus column added here is dropped again by Migration4397.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'PendingStatus')
BEGIN
    ALTER TABLE SchedulingGroups ADD PendingStatus nvarchar(100) NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SchedulingStatus')
BEGIN
    ALTER TABLE SchedulingGroups ADD SchedulingStatus nvarchar(100) NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SchedulingPriorities')
BEGIN
    ALTER TABLE SchedulingGroups ADD SchedulingPriorities ntext NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ImmediateWorkStatus')
BEGIN
    ALTER TABLE SchedulingGroups ADD ImmediateWorkStatus nvarchar(100) NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ImmediateWorkPriorities')
BEGIN
    ALTER TABLE SchedulingGroups ADD ImmediateWorkPriorities ntext NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ResolutionNoteIfClosed')
BEGIN
    ALTER TABLE SchedulingGroups ADD ResolutionNoteIfClosed BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
