/*
 * Registers a scheduled task and its three parameters in ScheduleTasks and ScheduleTaskParameters.
 * Each insert is guarded on its own, so a rerun adds only the rows that are missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4563, "#13557: [SharePoint Online -> OneDrive Shortcuts] Create Dedicated Scheduled Task for Repairing OneDrive Shortcuts (Per-Customer, Conditional on “Enable Shortcut Creation”)l")]
    public class Migration4563 : Migration
    {

        public override void Up()
        {
            
        // TaskType holds an assembly-qualified type name in the form "Type, Assembly".
        // ParameterOrder sets the order of the parameters, 0 to 2. DataTypeID and DefaultValue are
        // stored as text, for example 'Integer' with '0' and 'Boolean' with 'false'. Because each
        // parameter has its own check, a task row left by an earlier partial run still receives
        // any parameters it lacks.
        Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.RepairSharepointOnlineOneDriveShortcutsTask, TalleRex.EnterpriseServer.Code', 1);
END
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS' AND ParameterID = 'ORGANIZATION_ID')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS', 'ORGANIZATION_ID', 'Integer', '0', 0);
GO
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS' AND ParameterID = 'EMAIL')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS', 'EMAIL', 'String', '', 1);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = 'REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS' AND ParameterID = 'FIND_ERRORS_ONLY')
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS', 'FIND_ERRORS_ONLY', 'Boolean', 'false', 2);
GO
        ");

        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
