// Classes of the TalleRex.Providers.Base.* layer under the TalleRex.Providers.* names that the
// server-side callers use; each adds nothing to its base class.
namespace TalleRex.Providers.ExchangeOnlineServices
{
    public class ExchangeOnlineCredentials : TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials
    {
        // TalleRex.Providers.MicrosoftOnline's Exchange Online runspace pool signs UserName in with this password.
        public string Password { get; set; }
    }
}

namespace TalleRex.Providers.HostedSolution
{
    public class OrganizationO365Settings : TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings
    {
        // TalleRex.Providers.MicrosoftOnline signs Username in with Password (MSOnline, OneDrive) and its Graph and Partner Center
        // clients with the tenant application ClientId/ClientSecret (on the base class, which the portal reads too).
        [TalleRex.Providers.Base.Common.SecretField]
        public string Password { get; set; }
    }
}

namespace TalleRex.Providers.HostedSolution
{
    // The portal's account grids keep these in the page's view state.
    [System.Serializable]
    public class ExchangeAccount : TalleRex.Providers.Base.HostedSolution.ExchangeAccount
    {
        // TalleRex.Providers.MicrosoftOnline fills these from the Azure AD user (UsageLocation, AccountEnabled).
        public string Country { get; set; }

        public bool Disabled { get; set; }
    }

    public class OrganizationUser : TalleRex.Providers.Base.HostedSolution.OrganizationUser
    {
        // TalleRex.Providers.MicrosoftOnline's GetO365UsersRoles hands each account's Office 365 roles back in this.
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserRoles AzureRole { get; set; }

        // Set when the account has no Azure AD user (MicrosoftOnlineServicesController.GetUsersO365RolesWithNotFound hands it on).
        public bool UserNotFoundInAzure { get; set; }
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
