/*
 * Inserts the provider row Exchange2019 with explicit ProviderID 93 in group 12 and the Exchange
 * editor control.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{

    [Migration(2067, "Hosted Microsoft Exchange Server 2019 provider")]
    public class Migration2067 : Migration
    {
        public override void Up()
        {
            // The insert is skipped when a provider with that name already exists, so rerunning
            // adds no duplicate. DisableAutoDiscovery is stored as NULL rather than a flag value.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'Exchange2019')
BEGIN
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (93, 12, N'Exchange2019', N'Hosted Microsoft Exchange Server 2019', N'TalleRex.Providers.HostedSolution.Exchange2019, TalleRex.Providers.HostedSolution.Exchange2019', N'Exchange', NULL)
END
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
