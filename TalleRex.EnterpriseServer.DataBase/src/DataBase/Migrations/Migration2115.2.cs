/*
 * Registers the Remote Desktop Services Windows 2019 provider under fixed ProviderID 1512 in group
 * 45, but only when no provider with that name exists yet.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2115, "Remote Desktop Services Windows 2019 provider")]
    public class Migration2115 : Migration
    {
        public override void Down()
        {
        }

        public override void Up()
        {
            // ProviderType is an assembly-qualified .NET type name: the type, then after the comma
            // the assembly that holds it.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'RemoteDesktopServices2019')
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
    VALUES (1512, 45, N'RemoteDesktopServices2019', N'Remote Desktop Services Windows 2019', N'TalleRex.Providers.RemoteDesktopServices.Windows2019, TalleRex.Providers.RemoteDesktopServices.Windows', N'RDS', 1)
GO
");
        }
    }
}
