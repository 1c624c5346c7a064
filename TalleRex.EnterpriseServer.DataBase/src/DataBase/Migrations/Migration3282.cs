/*
 * Repoints the scheduled task SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS to another task type, gives
 * it the empty view control and deletes its stored parameters.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3282, "#7339: Security Compliance - New MFA Rules (Part 3)")]

    public class Migration3282 : Migration
    {
        public override void Up()
        {

// The three statements match on the same TaskID. Where no row matches, each affects zero rows
// without error.
Execute.Sql(@"UPDATE ScheduleTasks
SET TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MaintenanceMFATask, TalleRex.EnterpriseServer.Code'
WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS'

UPDATE ScheduleTaskViewConfiguration
SET Description = '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx'
WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS'

DELETE FROM [dbo].[ScheduleTaskParameters]
WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS'");

        }
        public override void Down()
        {
        }
    }
}
