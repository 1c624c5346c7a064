/*
 * Deletes all schedules of the device telemetry rollup task together with their parameters.
 * ScheduleTasks is not touched, and Down cannot restore the schedules.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4851, "#15232: Remove per-organization Device Telemetry Rollup schedules")]
    public class Migration4851 : Migration
    {
        public override void Up()
        {
            // Parameters are deleted first because their subquery finds ScheduleIDs through the
            // Schedule rows that the second statement deletes.
            Execute.Sql(@"
DELETE FROM dbo.ScheduleParameters
WHERE ScheduleID IN (SELECT ScheduleID FROM dbo.Schedule
                     WHERE TaskID = 'SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP');

DELETE FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP';
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
