using System;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using Xunit;

namespace TalleRex.Providers.MicrosoftOnline.Tests
{
    public class MicrosoftOnlineServicesTests
    {
        // Jobs that sign in with the tenant admin's password stop before any runspace opens
        // when no password is stored.
        [Fact]
        public void PasswordJobs_WithoutPassword_DoNothing()
        {
            var provider = new MicrosoftOnlineServices();
            var settings = new OrganizationO365Settings { Username = "admin@contoso.onmicrosoft.com", TenantId = Guid.NewGuid() };

            Assert.False(provider.OrgAdminImpersonationAssignmentIfNotYet(settings));
            Assert.Empty(provider.GetO365OneDrivesInfo(settings, new[] { "user@contoso.com" }));
        }

        // Azure jobs refuse an organization without a tenant, then one without an Azure subscription.
        [Fact]
        public void AzureJobs_CheckTenantThenSubscription()
        {
            var provider = new MicrosoftOnlineServices();

            var noTenant = Assert.Throws<Exception>(() =>
                provider.SetupAzureOmsWorkspaceEventLog(new OrganizationO365Settings(), "rg", "ws", "System", true));
            Assert.Equal("Tenant is not configured for Organization", noTenant.Message);

            var noSubscription = Assert.Throws<Exception>(() =>
                provider.SetupAzureOmsWorkspaceEventLog(new OrganizationO365Settings { TenantId = Guid.NewGuid() }, "rg", "ws", "System", true));
            Assert.Equal("Azure subscription is not exists", noSubscription.Message);
        }
    }
}
