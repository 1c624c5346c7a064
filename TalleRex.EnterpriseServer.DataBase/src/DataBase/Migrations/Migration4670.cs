/*
 * Registers provider 412 in group 7 with five empty default properties. The provider row is
 * skipped when a row named AzureDNS already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4670, "Add Azure DNS provider")]
    public class Migration4670 : Migration
    {
        public override void Up()
        {
            // The defaults block is checked only through the TenantId row for provider 412, so the
            // five defaults are inserted together or not at all. Their INSERTs name no columns, so
            // each provider ID, name and N'' value is matched to the table's columns by position.
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'AzureDNS')
BEGIN
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (412, 7, N'AzureDNS', N'Azure DNS',
            N'TalleRex.Core.Providers.DNS.Azure.AzureDns, TalleRex.Core.Providers.DNS.Azure',
            N'AzureDNS', NULL)
END
GO

IF NOT EXISTS (SELECT NULL FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 412 AND [PropertyName] = N'TenantId')
BEGIN
    INSERT [dbo].[ServiceDefaultProperties] VALUES (412, N'TenantId',          N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (412, N'ClientId',          N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (412, N'ClientSecret',      N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (412, N'SubscriptionId',    N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (412, N'ResourceGroupName', N'')
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
