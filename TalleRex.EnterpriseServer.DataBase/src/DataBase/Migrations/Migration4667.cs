/*
 * Registers provider 411 in group 7 with two empty default properties, and adds quota 102650 named
 * DNS.CustomCredentials. Each block is skipped when its row already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4667, "Add Cloudflare DNS provider and DNS.CustomCredentials quota")]
    public class Migration4667 : Migration
    {
        public override void Up()
        {
            // The provider is checked by ProviderName, and the quota by QuotaName. The defaults
            // block is checked only through the ApiToken row, so if ApiToken exists, AccountId is
            // not added either. Those INSERTs name no columns, so the three values are matched to
            // the ServiceDefaultProperties columns by position.
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'CloudflareDNS')
BEGIN
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (411, 7, N'CloudflareDNS', N'Cloudflare DNS',
            N'TalleRex.Core.Providers.DNS.Cloudflare.CloudflareDns, TalleRex.Core.Providers.DNS.Cloudflare',
            N'CloudflareDNS', NULL)
END
GO

IF NOT EXISTS (SELECT NULL FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 411 AND [PropertyName] = N'ApiToken')
BEGIN
    INSERT [dbo].[ServiceDefaultProperties] VALUES (411, N'ApiToken',  N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (411, N'AccountId', N'')
END
GO

IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'DNS.CustomCredentials')
BEGIN
    INSERT INTO [dbo].[Quotas]
        ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
    VALUES
        (102650, 7, 5, N'DNS.CustomCredentials', N'Custom DNS Provider Credentials', 1, 0, NULL, NULL)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
