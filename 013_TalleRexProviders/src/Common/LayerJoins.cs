// Classes of the TalleRex.Providers.Base.* layer under the TalleRex.Providers.* names that the
// server-side callers use; each adds nothing to its base class.
namespace TalleRex.Providers.ExchangeOnlineServices
{
    public class ExchangeOnlineCredentials : TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials
    {
    }
}

namespace TalleRex.Providers.HostedSolution
{
    public class OrganizationO365Settings : TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings
    {
    }
}

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeAccount : TalleRex.Providers.Base.HostedSolution.ExchangeAccount
    {
    }

    public class OrganizationUser : TalleRex.Providers.Base.HostedSolution.OrganizationUser
    {
    }

    public class OrganizationSecurityGroup : TalleRex.Providers.Base.HostedSolution.OrganizationSecurityGroup
    {
    }
}
