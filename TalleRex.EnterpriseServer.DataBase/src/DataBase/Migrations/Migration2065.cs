/*
 * Inserts two provider rows, StorageSpace2019 and HyperV2019, and moves the VPSForPC resource
 * group to GroupOrder 19.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{

    [Migration(2065, "Storage Spaces 2019 provider + HyperV 2019 provider")]
    public class Migration2065 : Migration
    {
        public override void Up()
        {
            // Each insert is guarded by ProviderName alone, while ProviderID is given explicitly:
            // 702 in group 49 and 352 in group 34. Both rows set DisableAutoDiscovery to 1. The
            // GroupOrder update has no guard but sets a fixed value, so rerunning gives the same
            // result.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'StorageSpace2019')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (702, 49, N'StorageSpace2019', N'Storage Spaces Windows 2019', N'TalleRex.Providers.StorageSpaces.Windows2019, TalleRex.Providers.StorageSpaces.Windows', N'StorageSpaceServices', 1)
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'HyperV2019')
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (352, 34, N'HyperV2019', N'Microsoft Hyper-V 2019', N'TalleRex.Providers.Virtualization.HyperV2019, TalleRex.Providers.Virtualization.HyperV2016', N'HyperV2016', 1)
GO

Update [ResourceGroups] Set GroupOrder = 19 Where GroupName = 'VPSForPC'
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
