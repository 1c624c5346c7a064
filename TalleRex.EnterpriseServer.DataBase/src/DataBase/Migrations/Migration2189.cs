/*
 * Registers the scheduled task that cleans orphaned RDS user profiles. It adds the task type with
 * role 1, a SERVER_NAME string parameter with no default, and the ASP.NET control used to edit it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2189, "Create Clean Orphaned RDS User Profiles Scheduled Task")]
    public class Migration2189 : Migration
    {
        public override void Up()
        {
            // Each insert is skipped when its row already exists, so the migration can run over a
            // database that already holds part of the task. The three checks are independent, so a
            // missing row is added even when the others are present.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES', 'TalleRex.EnterpriseServer.CleanOrphanedRDSUserProfilesTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES' and ParameterID = 'SERVER_NAME')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES', 'SERVER_NAME', 'String', NULL, 1);
END
GO
IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_CLEAN_ORPHANED_RDS_USER_PROFILES', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/CleanOrphanedRDSUserProfiles.ascx');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
