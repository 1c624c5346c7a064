/*
 * Sets DisableAutoDiscovery to 1 on three Providers rows, each matched by ProviderID, GroupID and
 * DisplayName together. Each update runs only while the flag is still NULL, so a row already set
 * to 0 or 1 keeps its value and a rerun changes nothing.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2042, "Update Exchange2013 EnterpriseStorage2012 and StorageSpace2012 Providers")]
    public class Migration2042 : Migration
    {
        public override void Up()
        {
            // Each IF EXISTS test repeats its UPDATE's filter, so a row with a different display
            // name is left alone. GO splits the script into separate batches.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = '91' AND [GroupID] = '12' AND [DisplayName] = N'Hosted Microsoft Exchange Server 2013' AND [DisableAutoDiscovery] IS NULL)
	BEGIN
		UPDATE [dbo].[Providers] SET [DisableAutoDiscovery] = 1 WHERE [ProviderID] = '91' AND [GroupID] = '12' AND [DisplayName] = N'Hosted Microsoft Exchange Server 2013' AND [DisableAutoDiscovery] IS NULL
	END
GO
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = '600' AND [GroupID] = '44' AND [DisplayName] = N'Enterprise Storage Windows 2012' AND [DisableAutoDiscovery] IS NULL)
	BEGIN
		UPDATE [dbo].[Providers] SET [DisableAutoDiscovery] = 1 WHERE [ProviderID] = '600' AND [GroupID] = '44' AND [DisplayName] = N'Enterprise Storage Windows 2012' AND [DisableAutoDiscovery] IS NULL
	END
GO
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = '700' AND [GroupID] = '49' AND [DisplayName] = N'Storage Spaces Windows 2012' AND [DisableAutoDiscovery] IS NULL)
	BEGIN
		UPDATE [dbo].[Providers] SET [DisableAutoDiscovery] = 1 WHERE [ProviderID] = '700' AND [GroupID] = '49' AND [DisplayName] = N'Storage Spaces Windows 2012' AND [DisableAutoDiscovery] IS NULL
	END
GO
");
        }

        public override void Down()
        {
        }
    }
}
