/*
 * Adds the Boolean parameter MISSING_FEATURE_RELEASE, with default false and order 23, to the
 * SCHEDULE_TASK_DEVICES_REPORT task; the IF NOT EXISTS guard keeps a second run from inserting a
 * duplicate row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4027, "#11011. Update to All Org Device Report")]
public class Migration4027 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"	IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_DEVICES_REPORT' and ParameterID = 'MISSING_FEATURE_RELEASE')
	BEGIN
		INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
		VALUES ('SCHEDULE_TASK_DEVICES_REPORT', 'MISSING_FEATURE_RELEASE', 'Boolean', 'false', 23);
	END");
    }

    public override void Down()
    {
    }
}
