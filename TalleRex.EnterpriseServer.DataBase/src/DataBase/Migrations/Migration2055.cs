/*
 * Resets the default values of three regex parameters of the SCHEDULE_TASK_QMTH_PROGRAM_REPORT
 * scheduled task. Each update runs only when its parameter row exists, so a missing row stays
 * missing rather than being created.
 */
using System;
using Migration = FluentMigrator.Migration;
namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(2055L, "SCHEDULE_TASK_QMTH_PROGRAM_REPORT")]
public class Migration2055 : Migration
{
    public override void Up()
    {
        // The ^ anchors each pattern at the start of the name. So 'Microsoft Visio Standard'
        // matches, while 'Viewer for Microsoft Visio' does not.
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
        // Rollback throws NotImplementedException.
        throw new NotImplementedException();
    }
}
