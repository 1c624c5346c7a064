/*
 * Reassigns the Azure device group sync scheduled task to RoleID 3. If no row has that TaskID, the
 * update changes nothing and Up still succeeds.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4489, "#13271, [Device Settings] Simplify Intune Management with Automated Device Groups")]
    public class Migration4489 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql("UPDATE dbo.ScheduleTasks set RoleID = 3 WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC'");
        }

        public override void Down()
        {
        }
    }
}
