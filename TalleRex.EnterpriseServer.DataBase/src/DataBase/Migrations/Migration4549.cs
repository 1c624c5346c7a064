/*
 * Up registers one scheduled task row in dbo.ScheduleTasks, and only when no row with that TaskID
 * exists, so running it again inserts nothing.
 */
using FluentMigrator;


#region #13315 Add Send Daily Check-In Approval Requests Scheduled Task

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4549, "[#13315] Add Send Daily Check-In Approval Requests Scheduled Task")]
    public class Migration4549 : Migration
    {
        public override void Up()
        {
            // TaskType is stored in assembly-qualified form: the full type name, a comma, then the
            // assembly name. RoleID is set to 1.
            Execute.Sql(@"
-- Add the scheduled task to ScheduleTasks table
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_SEND_DAILY_CHECK_IN_APPROVAL_REQUESTS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_SEND_DAILY_CHECK_IN_APPROVAL_REQUESTS', 
	        'TalleRex.EnterpriseServer.Code.SchedulerTasks.SendDailyCheckInApprovalRequestsTask, TalleRex.EnterpriseServer.Code', 
	        1);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
#endregion
