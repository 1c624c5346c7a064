/*
 * Inserts the provider row EnterpriseStorage2019 with explicit ProviderID 602 in group 44 and the
 * EnterpriseStorage editor control.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{

    [Migration(2066, "Cloud Folders 2019 provider")]
    public class Migration2066 : Migration
    {
        public override void Up()
        {
            // The insert is skipped when any provider already has that name, so rerunning adds no
            // duplicate. DisableAutoDiscovery is set to 1.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'EnterpriseStorage2019')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (602, 44, N'EnterpriseStorage2019', N'Enterprise Storage Windows 2019', N'TalleRex.Providers.EnterpriseStorage.Windows2019, TalleRex.Providers.EnterpriseStorage.Windows', N'EnterpriseStorage', 1)
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
