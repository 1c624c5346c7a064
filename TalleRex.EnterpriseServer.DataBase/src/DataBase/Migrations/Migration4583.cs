/*
 * Adds the Windows2025 provider row to Providers with ProviderID 2210 in GroupID 1, and skips the
 * insert when a row with that ProviderName is already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4583, "#13348: Windows Server 2025 OS Support")]
    public class Migration4583 : Migration
    {
        public override void Up()
        {
            // EditorControl reuses the Windows2012 value and DisableAutoDiscovery is stored as
            // NULL. The N prefix keeps the name comparison in Unicode.
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'Windows2025')
BEGIN
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (2210, 1, N'Windows2025', N'Windows Server 2025', N'TalleRex.Core.Providers.OS.Windows.Windows2025, TalleRex.Core.Providers.OS.Windows', N'Windows2012', NULL)
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
