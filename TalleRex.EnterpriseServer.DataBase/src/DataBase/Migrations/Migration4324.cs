/*
 * Adds a GROUP_BY_LOCATION Boolean parameter to SCHEDULE_TASK_DEVICES_REPORT, with default 'true'
 * at order 24, unless it already exists. It then renames that task's MISSING_FEATURE_RELEASE
 * parameter to OS_END_OF_SERVICING. The rename has no guard, but once no row has the old ID it
 * matches nothing, so a rerun changes nothing further.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4324, "#12363: [Devices] Defender Recommendations and Vulnerability Data")]
    public class Migration4324 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'GROUP_BY_LOCATION')
	BEGIN
		INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
		VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'GROUP_BY_LOCATION', 'Boolean', 'true', 24);
	END

UPDATE dbo.ScheduleTaskParameters SET ParameterID='OS_END_OF_SERVICING' WHERE ParameterID='MISSING_FEATURE_RELEASE' AND TaskID='SCHEDULE_TASK_DEVICES_REPORT'");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
