/*
 * Sets DisableAutoDiscovery to 1 on three provider rows, each picked by ProviderID, GroupID and
 * DisplayName together, and leaves alone any row where the flag is already set.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2042, "Update Exchange2013 EnterpriseStorage2012 and StorageSpace2012 Providers")]
    public class Migration2042 : Migration
    {
        public override void Up()
        {
            // The UPDATE repeats the IF EXISTS condition, so the IF only skips an empty update. A
            // row whose DisplayName differs from the literal, or whose flag is 0 rather than NULL,
            // is not touched. Each block is its own batch, so a missing row in one does not affect
            // the other two.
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
