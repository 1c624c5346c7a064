/*
 * Points the four IIS web provider rows at type strings in the TalleRex.Providers.Core.Web.IIs
 * assembly, keeping the same class names.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(3175, "#4047: Move to Core - TalleRex.Providers.Web.IIs")]
    public class Migration3175 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Each UPDATE matches on name, display name and the old type string. A row already
            // moved or edited by hand is therefore left alone, and a rerun changes nothing. The
            // outer IF only checks that at least one provider with GroupID 2 exists.
            Execute.Sql(@"IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [GroupID] = 2)
BEGIN
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs60, TalleRex.Providers.Core.Web.IIs' WHERE [ProviderName] = 'IIS60' AND [DisplayName] = 'Internet Information Services 6.0' AND [ProviderType] = 'TalleRex.Providers.Web.IIs60, TalleRex.Providers.Web.IIs'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Core.Web.IIs' WHERE [ProviderName] = 'IIS70' AND [DisplayName] = 'Internet Information Services 7.0' AND [ProviderType] = 'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs80, TalleRex.Providers.Core.Web.IIs' WHERE [ProviderName] = 'IIS80' AND [DisplayName] = 'Internet Information Services 8.0' AND [ProviderType] = 'TalleRex.Providers.Web.IIs80, TalleRex.Providers.Web.IIs'
UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs100, TalleRex.Providers.Core.Web.IIs' WHERE [ProviderName] = 'IIS100' AND [DisplayName] = 'Internet Information Services 10.0' AND [ProviderType] = 'TalleRex.Providers.Web.IIs100, TalleRex.Providers.Web.IIs'
END
GO");
        }

        public override void Down()
        {
        }
    }
}
