/*
 * Removes the provider named 'HyperV' and points the five remaining HyperV provider rows at
 * version-specific types in one shared assembly.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4038, "#10898: Consolidation and Core Migration of Hyper-V Virtualization Providers")]
    public class Migration4038 : Migration
    {
        public override void Up()
        {
            // ServiceDefaultProperties rows are deleted before their Providers row because they
            // reference its ProviderID. With no GO, all the statements run as one batch. Running
            // it again deletes nothing and writes the same ProviderType values, and a name that
            // matches no row makes its UPDATE change nothing without error.
            Execute.Sql(@"DELETE FROM ServiceDefaultProperties WHERE ProviderID IN (SELECT ProviderID FROM Providers WHERE ProviderName = 'HyperV')
DELETE FROM Providers WHERE ProviderName = 'HyperV'
UPDATE Providers SET ProviderType = 'TalleRex.Providers.Virtualization.HyperV.HyperV2012R2, TalleRex.Providers.Virtualization.HyperV' WHERE ProviderName = 'HyperV2012R2'
UPDATE Providers SET ProviderType = 'TalleRex.Providers.Virtualization.HyperV.HyperV2016, TalleRex.Providers.Virtualization.HyperV' WHERE ProviderName = 'HyperV2016'
UPDATE Providers SET ProviderType = 'TalleRex.Providers.Virtualization.HyperV.HyperV2019, TalleRex.Providers.Virtualization.HyperV' WHERE ProviderName = 'HyperV2019'
UPDATE Providers SET ProviderType = 'TalleRex.Providers.Virtualization.HyperV.HyperV2022, TalleRex.Providers.Virtualization.HyperV' WHERE ProviderName = 'HyperV2022'
UPDATE Providers SET ProviderType = 'TalleRex.Providers.Virtualization.HyperV.HyperVSCVMM, TalleRex.Providers.Virtualization.HyperV' WHERE ProviderName = 'HyperVSCVMM'");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
