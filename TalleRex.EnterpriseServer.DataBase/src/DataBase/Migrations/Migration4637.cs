/*
 * Adds two Integer parameters with no default to one scheduled task, at parameter orders 3 and 4.
 * Each parameter is inserted only if it is missing. The script then removes every Schedule row for
 * that task.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4637, "#13759, [Intune] Create Intune Sync Scheduled Task")]
    public class Migration4637 : Migration
    {
        public override void Up()
        {
            // The DELETE has no guard, so each run of this SQL clears that task's Schedule rows
            // again. Each GO ends a batch, and FluentMigrator splits the batches before sending
            // them.
            Execute.Sql("\r\nIF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC' AND ParameterID = 'PURVIEW_INFO_PROTECTION_ACTION')\r\nBEGIN\r\n\tINSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) \r\n        VALUES ('SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC', 'PURVIEW_INFO_PROTECTION_ACTION', 'Integer', NULL, 3);\r\nEND\r\nGO\r\n\r\nIF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC' AND ParameterID = 'AUTOPILOT_ACTION')\r\nBEGIN\r\n\tINSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) \r\n        VALUES ('SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC', 'AUTOPILOT_ACTION', 'Integer', NULL, 4);\r\nEND\r\nGO\r\n\r\nDELETE FROM Schedule where TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC'\r\nGO\r\n");
        }

        public override void Down()
        {
        }
    }
}
