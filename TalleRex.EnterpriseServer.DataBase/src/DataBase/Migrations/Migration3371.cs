/*
 * Backfills a PACKAGE_ID schedule parameter for existing database backup schedules that lack one.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3371, "#10769: Backup Database - PACKAGE_ID parameter for old tasks")]
public class Migration3371 : Migration
{
	public override void Up()
	{
		// The value comes from each schedule's own PackageID. NOT EXISTS skips schedules that
		// already have PACKAGE_ID, so a rerun inserts no duplicates.
		Execute.Sql(@"
INSERT INTO ScheduleParameters (ScheduleID, ParameterID, ParameterValue)
SELECT s.ScheduleID, 'PACKAGE_ID' AS ParameterID, s.PackageID
FROM Schedule s
WHERE s.TaskID = 'SCHEDULE_TASK_BACKUP_DATABASE'
AND NOT EXISTS (
    SELECT 1
    FROM ScheduleParameters sp
    WHERE sp.ScheduleID = s.ScheduleID AND sp.ParameterID = 'PACKAGE_ID'
);
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
