/*
 * Runs the package controller's UpdateServiceItemTypes as a migration step, resolving the
 * controller from the migration manager's service provider.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3182, "#3989: TalleRex.Providers.Base: refactoring ")]
    public class Migration3182 : Migration
    {
        /// <summary>
        /// The null-conditional operators make Up do nothing, with no error, when ServiceProvider
        /// is null or yields no IPackageController.
        /// </summary>
        public override void Up()
        {
            (MigrationManager.ServiceProvider?
                .GetService(typeof(TalleRex.EnterpriseServer.Code.Packages.IPackageController)) as TalleRex.EnterpriseServer.Code.Packages.IPackageController)?.UpdateServiceItemTypes();
        }

        public override void Down()
        {
        }
    }
}
