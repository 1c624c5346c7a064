using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;
using FederationDomain = TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain;
using TenantFederationSettings = TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The Skype for Business Online federation calls of the portal's SkypeOnline endpoints (an organization's
    /// federation settings and its allowed or blocked domains), with the names and arguments of TalleRex.EnterpriseServer.WebServices's
    /// esMicrosoftOnlineServicesController, as esMicrosoftOnlineServices/X posts. No controller of TalleRex.EnterpriseServer serves
    /// them: each answers as the server answers.
    /// </summary>
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        private T PostFederation<T>(string route, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(EnviromentHelper.GetUri(route), body));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public TenantFederationSettings GetFederationSettings(int itemId)
        {
            return PostFederation<TenantFederationSettings>("esMicrosoftOnlineServices/GetFederationSettings", new { itemId });
        }

        public TenantFederationSettings SetFederationSettings(int itemId, TenantFederationSettings federationSettings)
        {
            return PostFederation<TenantFederationSettings>("esMicrosoftOnlineServices/SetFederationSettings", new { itemId, federationSettings });
        }

        public FederationDomain[] SetFederationExternalAccessType(int itemId, FederationExternalAccessType accessType)
        {
            return PostFederation<FederationDomain[]>("esMicrosoftOnlineServices/SetFederationExternalAccessType", new { itemId, accessType });
        }

        public void SetFederationAllowPublicUsers(int itemId, bool allowPublicUsers)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetFederationAllowPublicUsers"), new { itemId, allowPublicUsers }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public FederationDomain[] AddSkypeOnlineFederationDomain(int itemId, string domainName)
        {
            return PostFederation<FederationDomain[]>("esMicrosoftOnlineServices/AddSkypeOnlineFederationDomain", new { itemId, domainName });
        }

        public FederationDomain[] RemoveSkypeOnlineFederationDomain(int itemId, FederationDomain domain)
        {
            return PostFederation<FederationDomain[]>("esMicrosoftOnlineServices/RemoveSkypeOnlineFederationDomain", new { itemId, domain });
        }

        public FederationDomain[] ChangeFederationDomain(int itemId, string domainOld, string domainNew, DomainStatus status)
        {
            return PostFederation<FederationDomain[]>("esMicrosoftOnlineServices/ChangeFederationDomain", new { itemId, domainOld, domainNew, status });
        }
    }
}
