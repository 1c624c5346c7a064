/*
 * Asks the package controller from the migration manager's service provider to refresh the service
 * item types; the step does nothing when the provider or the controller is unavailable.
 */
using FluentMigrator;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Packages;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3013, "#2222")]
    public class Migration3013 : Migration
    {
        public override void Up()
        {
            MigrationManager.ServiceProvider
                ?.GetService<IPackageController>()
                ?.UpdateServiceItemTypes();
        }

        public override void Down()
        {
        }
    }
}
