/*
 * Drops the PendingStatus column from SchedulingGroups and adds two flags, AssignOwner and
 * ScheduleOnCalendar. Each change is guarded, so the step can run again.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4397, "#12866: [Settings > Policies > Scheduling groups Policy] Add an options if \"Route all unmatched Tasks to this Group\" is checked")]
    public class Migration4397 : Migration
    {
        public override void Up()
        {
            // The drop and the AssignOwner add share one batch; ScheduleOnCalendar runs in the
            // next. Both new flags are BIT NOT NULL DEFAULT 0, so existing rows get 0. The IF
            // EXISTS check skips the drop once PendingStatus is gone.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'PendingStatus')
BEGIN
    ALTER TABLE SchedulingGroups DROP COLUMN PendingStatus
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AssignOwner')
BEGIN
    ALTER TABLE SchedulingGroups ADD AssignOwner BIT NOT NULL DEFAULT 0
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ScheduleOnCalendar')
BEGIN
    ALTER TABLE SchedulingGroups ADD ScheduleOnCalendar BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
