/*
 * Sets the ProviderType of the provider row with ID 101 to the IIs70 class in the
 * TalleRex.Providers.Web.IIs assembly and leaves every other row as it is.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2025, "Fix IIS 7 bug")]
    public class Migration2025 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs' WHERE [ProviderID] = 101");
        }

        public override void Down()
        {
        }
    }
}
