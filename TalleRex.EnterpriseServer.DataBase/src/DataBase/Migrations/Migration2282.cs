/*
 * Adds two parameters to SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT: ORGANIZATION_ITEM_ID, an Int
 * defaulting to '0' at order 2, and SEND_GLOBAL_REPORT, a Boolean defaulting to 'true' at order 3.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2282, "Cloud Files Checkup Org param")]
public class Migration2282 : Migration
{
    public override void Up()
    {
        // Each insert is skipped when that task and parameter pair already exists, which keeps its
        // stored default and order.
        Execute.Sql("""

        IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' AND ParameterID='ORGANIZATION_ITEM_ID')
        BEGIN
            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        	VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'ORGANIZATION_ITEM_ID', 'Int', '0', 2);
        END
        GO
        IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT' AND ParameterID='SEND_GLOBAL_REPORT')
        BEGIN
            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        	VALUES ('SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT', 'SEND_GLOBAL_REPORT', 'Boolean', 'true', 3);
        END
        GO

        """);
    }

    public override void Down()
    {
    }
}
