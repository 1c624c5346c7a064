/*
 * Points provider 35 at the SimpleDNS6 type and provider 36 at SimpleDNS8, both in the same
 * assembly.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2045, "SimpleDNS8")]
    public class Migration2045 : Migration
    {
        public override void Up()
        {
            // The updates have no conditions, so a rerun just writes the same values again.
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
