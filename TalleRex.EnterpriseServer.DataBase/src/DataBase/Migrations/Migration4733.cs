/*
 * Resets DisableAutoDiscovery to NULL for nine named providers where it is currently 1, so
 * GetGroupProviders lists them again. Rows that are already NULL or 0 are left as they are.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4733, "Re-enable active providers incorrectly flagged with DisableAutoDiscovery = 1")]
    public class Migration4733 : FluentMigrator.Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE [dbo].[Providers]
SET    [DisableAutoDiscovery] = NULL
WHERE  [ProviderName] IN (
    'HyperV2019',
    'HyperV2022',
    'HyperVSCVMM',
    'CynedexCloudFolders',
    'CynedexStorageSpaces2019',
    'RemoteDesktopServices2019',
    'RemoteDesktopServices2022',
    'SpamExperts',
    'Wsus'
)
AND ISNULL([DisableAutoDiscovery], 0) = 1
");
        }

        public override void Down()
        {
        }
    }
}
