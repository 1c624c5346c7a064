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

namespace TalleRex.Providers.ExchangeOnlineServices.Contacts
{
    public class ExchangeOnlineContact : TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContact
    {
    }

    public class ExchangeOnlineContactMailFlow : TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow
    {
    }

    public class ExchangeOnlineContactsTableItem : TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsTableItem
    {
    }

    public class ExchangeOnlineCreateContact : TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact
    {
    }
}

namespace TalleRex.Providers.Web
{
    public class WebSite : TalleRex.Providers.Base.Web.WebSite
    {
    }

    public class SSLCertificate : TalleRex.Providers.Base.Web.SSLCertificate
    {
    }
}
