/*
 * Repoints the provider registered as SkypeForBusiness2015 to an assembly-qualified type whose
 * class and assembly are both named TalleRex.Core.Providers.SkypeForBusiness2015. It rewrites
 * ProviderType on every Providers row with that ProviderName.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3329, "#5921 Hosted Solution: Port Skype For Business to Core")]
    public class Migration3329 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE [dbo].[Providers] SET
[ProviderType] = 'TalleRex.Core.Providers.SkypeForBusiness2015, TalleRex.Core.Providers.SkypeForBusiness2015'
WHERE [ProviderName] = 'SkypeForBusiness2015'
");
        }

        public override void Down()
        {
        }
    }
}
