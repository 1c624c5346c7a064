/*
 * Folds the services of providers 601 and 602 into provider 600 and deletes those two providers.
 * It then gives provider 600 a new name, display name, type and editor control, and gives resource
 * group 44 a new name and controller.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(3172, "#4041: Move to Core - TalleRex.Providers.EnterpriseStorage.Windows")]
    public class Migration3172 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Services are repointed before the DELETE, so no service row is left referencing a
            // removed provider.
            Execute.Sql(@"
UPDATE Services SET ProviderID = 600 WHERE ProviderID IN (601, 602);
DELETE FROM Providers WHERE ProviderID IN (601, 602);
UPDATE Providers SET 
	ProviderName = 'CynedexCloudFolders',
	DisplayName= 'CYNEDEX Cloud Folders',
	ProviderType = 'TalleRex.Providers.HostedSolution.CynedexCloudFolders.CynedexCloudFolders, TalleRex.Providers.HostedSolution.CynedexCloudFolders',
	EditorControl = 'CynedexCloudFolders'
WHERE ProviderID = 600;
UPDATE ResourceGroups SET GroupName='CynedexCloudFolders', GroupController='TalleRex.EnterpriseServer.CynedexCloudFoldersController' WHERE GroupID=44;
GO
");
        }

        public override void Down()
        {
        }
    }
}
