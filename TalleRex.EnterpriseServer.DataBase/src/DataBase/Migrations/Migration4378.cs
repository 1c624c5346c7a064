/*
 * Data migration that points three scheduled tasks at type names in a different namespace.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // ReSharper disable once IdentifierTypo
    [Migration(4378, "[#12687]. Moving code of scheduled tasks to other folder")]
    public class Migration4378 : Migration
    {
        public override void Up()
        {
            // Each TaskType value is a namespace-qualified class name followed by a comma and the
            // assembly name. Rows are chosen by TaskID, so a TaskID that is absent updates
            // nothing, and GO separates the three updates into batches.
            Execute.Sql(@"
UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.DeleteUserTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_DELETE_USER'
GO

UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.ExportMailboxesTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX'
GO

UPDATE ScheduleTasks set TaskType = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.OrganizationUsersReportTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID='SCHEDULE_TASK_ORGANIZATION_USERS_REPORT'
GO

            ");
        }

        public override void Down()
        {
        }
    }
}
