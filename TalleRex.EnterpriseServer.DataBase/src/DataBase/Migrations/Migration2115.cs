/*
 * Registers a provider row named RemoteDesktopServices2019 with ID 1512 in group 45. Its
 * ProviderType points at a type in the RemoteDesktopServices.Windows assembly, and it uses the RDS
 * editor control with auto discovery disabled.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2115, "Remote Desktop Services Windows 2019 provider")]
    public class Migration2115 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The IF NOT EXISTS check on ProviderName means a rerun inserts nothing.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'RemoteDesktopServices2019')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (1512, 45, N'RemoteDesktopServices2019', N'Remote Desktop Services Windows 2019', N'TalleRex.Providers.RemoteDesktopServices.Windows2019, TalleRex.Providers.RemoteDesktopServices.Windows', N'RDS', 1)
GO
");
        }
    }
}
