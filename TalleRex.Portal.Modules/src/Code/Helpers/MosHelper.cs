/*
 * Checks an organization's Office 365 setup through the enterprise server. One method returns true
 * or false, and the other returns a status code for a domain.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Portal.Code.Users;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.Portal.Code.Helpers
{
    public class MosHelper
    {
        public static bool IsO365SettingsSetUp(int itemId)
        {
            var organizationO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(itemId);
            // Both the tenant id and the application client id must be non-null.
            if (organizationO365Settings.TenantId == null) return false;
            return organizationO365Settings.TenantApplicationClientId != null;
        }

        public static int IsO365Domain(int itemId, int domainId)
        {
            var organizationDomainName = ES.Services.Organizations.GetOrganizationDomain(itemId, domainId);
            // The domain type is checked before verification, so an unverified domain of type None
            // returns -3110. Any domain that passes both checks returns 0.
            if (organizationDomainName.MosDomainType == MosDomainTypes.None)
                return -3110;
            if (!organizationDomainName.MosIsVerified)
                return -3111;
            return 0;
        }
    }
}
