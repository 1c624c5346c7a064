/*
 * Sets MaxNumberOfSimultaneousTasks to 8 for the SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC row in
 * dbo.ScheduleTasks. If that row does not exist, the UPDATE changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4791, "#14614, Auto-create Azure Managed Devices sync as a per-org task from the scheduled-task policy")]
    public class Migration4791 : Migration
    {
        public override void Up()
        {
            Execute.Sql("UPDATE dbo.ScheduleTasks set MaxNumberOfSimultaneousTasks = 8 WHERE TaskID = 'SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC'");
        }

        public override void Down()
        {
        }
    }
}
