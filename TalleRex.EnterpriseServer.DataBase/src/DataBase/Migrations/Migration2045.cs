/*
 * Rewrites the ProviderType of providers 35 and 36 to two type names in the same provider
 * assembly. There is no guard, since rerunning writes the same values, and a missing row is simply
 * not updated.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2045, "SimpleDNS8")]
    public class Migration2045 : Migration
    {
		public override void Up()
        {
			Execute.Sql(@"
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.DNS.SimpleDNS6, TalleRex.Providers.DNS.SimpleDNS' WHERE [ProviderID] = 35
GO
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.DNS.SimpleDNS8, TalleRex.Providers.DNS.SimpleDNS' WHERE [ProviderID] = 36
GO
");
        }

        public override void Down()
        {
        }
    }
}
