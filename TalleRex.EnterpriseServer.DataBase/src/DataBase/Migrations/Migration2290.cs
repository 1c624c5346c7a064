/*
 * Registers the SCHEDULE_TASK_ULTIPRO_SYNC scheduled task. It adds a ScheduleTasks row naming the
 * .NET type to run with RoleID 1, and a ScheduleTaskViewConfiguration row pointing the ASP.NET
 * environment at the task's settings control. Each insert is guarded by IF NOT EXISTS, so a rerun
 * adds no duplicates.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2290, "#2123. UltiPro users synchronization task")]
    public class Migration2290 : Migration
    {
        public override void Up()
        {
			Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_ULTIPRO_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_ULTIPRO_SYNC', 'TalleRex.EnterpriseServer.UltiProSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTaskViewConfiguration where TaskID='SCHEDULE_TASK_ULTIPRO_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTaskViewConfiguration (TaskID, ConfigurationID, Environment, Description) 
	VALUES ('SCHEDULE_TASK_ULTIPRO_SYNC', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/UltiProSyncTaskView.ascx');
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
