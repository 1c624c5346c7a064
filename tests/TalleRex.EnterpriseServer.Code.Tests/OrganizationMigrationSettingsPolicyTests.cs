using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class OrganizationMigrationSettingsPolicyTests
    {
        [Fact]
        public void OnlyAProviderAdminDuringAnAzureAdMigrationMayChangeTheMigrationSettings()
        {
            Assert.True(OrganizationMigrationSettingsPolicy.MayChange(PeerPermContext.ProviderAdmin, true));
            Assert.False(OrganizationMigrationSettingsPolicy.MayChange(PeerPermContext.ProviderAdmin, false));
            Assert.False(OrganizationMigrationSettingsPolicy.MayChange(PeerPermContext.Admin, true));
        }

        [Fact]
        public void ARefusedChangePutsTheStoredMigrationFieldsBackAndLetsTheSaveGoOn()
        {
            var stored = new OrganizationGeneralSettings { OrgMigrationModeEnabled = true, OrgMigrationModeDestinationOrgItemId = 7, OrgMigrationT2TExcludedAntiviruses = "av" };
            var submitted = new OrganizationGeneralSettings { OrgMigrationModeEnabled = false, OrgMigrationModeDestinationOrgItemId = 9, OrgMigrationT2TExcludedAntiviruses = null };

            var code = OrganizationMigrationSettingsPolicy.Apply(submitted, stored, false, id => true);

            Assert.Equal(0, code);
            Assert.True(submitted.OrgMigrationModeEnabled);
            Assert.Equal(7, submitted.OrgMigrationModeDestinationOrgItemId);
            Assert.Equal("av", submitted.OrgMigrationT2TExcludedAntiviruses);

            var withoutStored = new OrganizationGeneralSettings { OrgMigrationModeEnabled = true, OrgMigrationModeDestinationOrgItemId = 9 };
            OrganizationMigrationSettingsPolicy.Apply(withoutStored, null, false, id => true);
            Assert.False(withoutStored.OrgMigrationModeEnabled);
            Assert.Null(withoutStored.OrgMigrationModeDestinationOrgItemId);
        }

        [Fact]
        public void AnAllowedChangeRefusesOnlyANewDestinationThatNamesNoOrganization()
        {
            var stored = new OrganizationGeneralSettings { OrgMigrationModeDestinationOrgItemId = 7 };

            Assert.Equal(-5370, OrganizationMigrationSettingsPolicy.Apply(
                new OrganizationGeneralSettings { OrgMigrationModeDestinationOrgItemId = 9 }, stored, true, id => false));
            // The destination already saved is accepted even when that organization has gone.
            Assert.Equal(0, OrganizationMigrationSettingsPolicy.Apply(
                new OrganizationGeneralSettings { OrgMigrationModeDestinationOrgItemId = 7 }, stored, true, id => false));
            Assert.Equal(0, OrganizationMigrationSettingsPolicy.Apply(
                new OrganizationGeneralSettings { OrgMigrationModeDestinationOrgItemId = 9 }, stored, true, id => id == 9));
        }
    }
}
