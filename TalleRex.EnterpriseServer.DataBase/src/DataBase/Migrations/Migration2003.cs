/*
 * Sets the ProviderType of the provider named MSDNS.2012 to the MsDNS2012 class in the MsDNS
 * assembly. Rows with any other ProviderName keep their values.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2003, "Fix DNS 2012 provider ")]
    public class Migration2003 : Migration
    {
        public override void Up()
        {
			this.Execute.Sql(@"UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.DNS.MsDNS2012, TalleRex.Providers.DNS.MsDNS' WHERE [ProviderName] = 'MSDNS.2012'");
        }

        public override void Down()
        {
        }
    }
}
