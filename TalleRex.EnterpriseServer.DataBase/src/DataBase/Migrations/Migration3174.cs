/*
 * Rewrites providers 700, 701 and 702 with new names, display names, type strings and editor
 * controls. It also renames resource group 49 and gives it a new controller. Providers 701 and 702
 * are given the same editor control value.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(3174, "#4045: Move to Core - TalleRex.Providers.StorageSpaces.Windows")]
    public class Migration3174 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Each UPDATE keys on the id alone, so a missing row is skipped without error. Running
            // the script again writes the same values.
            Execute.Sql(@"UPDATE Providers SET 
	ProviderName = 'CynedexStorageSpaces2012',
	DisplayName= 'CYNEDEX Storage Spaces Windows 2012',
	ProviderType = 'TalleRex.Providers.HostedSolution.CynedexStorageSpaces.CynedexStorageSpaces2012, TalleRex.Providers.HostedSolution.CynedexStorageSpaces',
	EditorControl = 'CynedexStorageSpaces'
WHERE ProviderID = 700;
UPDATE Providers SET 
	ProviderName = 'CynedexStorageSpaces2016',
	DisplayName= 'CYNEDEX Storage Spaces Windows 2016',
	ProviderType = 'TalleRex.Providers.HostedSolution.CynedexStorageSpaces.CynedexStorageSpaces2016, TalleRex.Providers.HostedSolution.CynedexStorageSpaces',
	EditorControl = 'CynedexStorageSpaces2016'
WHERE ProviderID = 701;
UPDATE Providers SET 
	ProviderName = 'CynedexStorageSpaces2019',
	DisplayName= 'CYNEDEX Storage Spaces Windows 2019',
	ProviderType = 'TalleRex.Providers.HostedSolution.CynedexStorageSpaces.CynedexStorageSpaces2019, TalleRex.Providers.HostedSolution.CynedexStorageSpaces',
	EditorControl = 'CynedexStorageSpaces2016'
WHERE ProviderID = 702;
UPDATE ResourceGroups SET GroupName='CynedexStorageSpaces', GroupController='TalleRex.Providers.HostedSolution.CynedexStorageSpaces.CynedexStorageSpacesController' WHERE GroupID=49;
GO"
            );
        }

        public override void Down()
        {
        }
    }
}
