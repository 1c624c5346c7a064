/*
 * Registers a scheduler task for caching Microsoft 365 groups, adding its ScheduleTasks row only
 * if that TaskId is absent.
 */
using FluentMigrator;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4690, "#13782 - [Global Search -> Microsoft 365 Groups] Microsoft 365 Groups Do Not Appear in Global (Master) Search")]
    public class Migration4690 : Migration
    {
        public override void Up()
        {
            // The INSERT has no column list, so the four values fill ScheduleTasks columns in
            // table order.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_MICROSOFT365_GROUPS_CACHE')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_MICROSOFT365_GROUPS_CACHE', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.Microsoft365GroupsCacheTask, TalleRex.EnterpriseServer.Code', 1, 0)
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
