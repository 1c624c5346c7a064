/*
 * Refreshes the service item type records through the package controller, then rewrites the stored
 * scheduler task type names to the renamed namespace.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Code.Packages;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3195, "#4172: Project structure renaming")]
    public class Migration3195 : Migration
    {
        public override void Up()
        {
            var packageController = MigrationManager.ServiceProvider
                ?.GetService(typeof(IPackageController)) as IPackageController;
            // If no service provider or no controller is registered, the null-conditional calls
            // skip the refresh and only the SQL below runs.
            packageController?.UpdateServiceItemTypes();

            // The nested REPLACE first inserts Code.SchedulerTasks after the EnterpriseServer
            // prefix, then collapses the doubled segment for names that were already under Code.
            // For example, EnterpriseServer.Code.Foo first becomes
            // EnterpriseServer.Code.SchedulerTasks.Code.Foo and then returns to
            // EnterpriseServer.Code.Foo.
            base.Execute.Sql(@"UPDATE ScheduleTasks 
SET 
	TaskType = REPLACE(
		REPLACE(TaskType, 'TalleRex.EnterpriseServer.', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.'),
		'TalleRex.EnterpriseServer.Code.SchedulerTasks.Code',
		'TalleRex.EnterpriseServer.Code');
GO");
        }

        public override void Down()
        {
        }
    }
}
