using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Rules of OrganizationController that decide without the database or the server agent.
    public class OrganizationControllerRulesTests
    {
        private static OrganizationController Controller() =>
            new OrganizationController(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

        [Fact]
        public void UserServiceLevelNeedsTheSpacesNonZeroQuota()
        {
            var levels = new[] { new ServiceLevel { LevelId = 3, LevelName = "Gold" }, new ServiceLevel { LevelId = 4, LevelName = "Silver" } };
            var user = new OrganizationUser { LevelId = 3 };
            var cntx = new PackageContext();
            cntx.Quotas["ServiceLevel.Gold"] = new QuotaValueInfo { QuotaAllocatedValue = 0 };

            Assert.Null(Controller().GetUserServiceLevel(user, levels, cntx));
            cntx.Quotas["ServiceLevel.Gold"] = new QuotaValueInfo { QuotaAllocatedValue = -1 };
            Assert.Equal("Gold", Controller().GetUserServiceLevel(user, levels, cntx).LevelName);
            // Without a space context the user's level stands as it is; an unknown level is none.
            Assert.Equal(3, Controller().GetUserServiceLevel(user, levels, null).LevelId);
            Assert.Null(Controller().GetUserServiceLevel(new OrganizationUser { LevelId = 9 }, levels, null));
        }

        [Fact]
        public void MicrosoftSettingsAreSetUpOnlyWithATenant()
        {
            Assert.False(Controller().IsO365SettingsSetUp((OrganizationO365Settings)null));
            Assert.False(Controller().IsO365SettingsSetUp(new OrganizationO365Settings { TenantId = Guid.Empty }));
            Assert.True(Controller().IsO365SettingsSetUp(new OrganizationO365Settings { TenantId = Guid.NewGuid() }));
        }

        [Fact]
        public void ServiceLevelSwitchesAreInvertedOntoTheSettings()
        {
            var settings = new OrganizationAzureSecuritySettings();
            OrganizationController.ApplyServiceLevelConnectWiseSettings(new OrganizationServiceLevel { CwSyncContactsEnabled = true, CwTicketIncidentsEnabled = false }, settings);

            Assert.False(settings.ConnectWiseSyncContactsDisabled);
            Assert.True(settings.ConnectWiseAutoTicketCreationForIncidentsDisabled);
        }
    }
}
