/*
 * Sets to 8 the limit on simultaneous runs for the scheduled task with TaskID
 * SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC; if no row matches, the update changes nothing and still
 * succeeds.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4493L, "#13271, [Device Settings] Simplify Intune Management with Automated Device Groups")]
    public class Migration4493 : Migration
    {

        public override void Up()
        {
            Execute.Sql("UPDATE dbo.ScheduleTasks set MaxNumberOfSimultaneousTasks = 8 WHERE TaskID = 'SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC'");
        }

        public override void Down()
        {
        }


    }
}
