/*
 * Sets new default regular expressions for the OFFICE_APP_REGEX, PROJECT_APP_REGEX and
 * VISIO_APP_REGEX parameters of one schedule task.
 */
using FluentMigrator;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2055, "SCHEDULE_TASK_QMTH_PROGRAM_REPORT")]
    public class Migration2055 : Migration
    {
        public override void Up()
        {

            // Each update is guarded by IF EXISTS and changes only a row that is already there; a
            // missing parameter is not created. The leading ^ anchors the match at the start, so
            // '^Microsoft Visio.*' matches 'Microsoft Visio Standard' but not 'Viewer for
            // Microsoft Visio'.
            Execute.Sql(@"
IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'OFFICE_APP_REGEX')
BEGIN
	UPDATE dbo.ScheduleTaskParameters SET DefaultValue = '^Microsoft Office.*'
	WHERE TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'OFFICE_APP_REGEX'
END
GO
IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'PROJECT_APP_REGEX')
BEGIN
	UPDATE dbo.ScheduleTaskParameters SET DefaultValue = '^Microsoft Project.*'
	WHERE TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'PROJECT_APP_REGEX'
END
GO
IF EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'VISIO_APP_REGEX')
BEGIN
	UPDATE dbo.ScheduleTaskParameters SET DefaultValue = '^Microsoft Visio.*'
	WHERE TaskID='SCHEDULE_TASK_QMTH_PROGRAM_REPORT' and ParameterID = 'VISIO_APP_REGEX'
END
GO
");

        }
        public override void Down()
        {
            // The replaced default values are not saved, so this version cannot be rolled back.
            throw new NotSupportedException();
        }
    }
}
