using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The licence calls of IMicrosoftOnlineServices that the enterprise server's Office365LicensesController makes:
    /// each posts its arguments under the provider method's parameter names and throws when the server agent reports
    /// failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        // The controller's one-argument form: every subscription of the tenant, which its callers filter themselves.
        public MosSubscription[] GetMosSubscriptions(OrganizationO365Settings settings) => GetMosSubscriptionsSimplify(settings, false);

        public MosSubscriptionExtra[] GetMosSubscriptionsExtra(OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MosSubscriptionExtra[], object>(EnviromentHelper.GetMosSubscriptionsExtra, new { settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Guid ChangeUserLicenseBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuIdToAdd, Guid skuIdToRemove)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Guid, object>(EnviromentHelper.ChangeUserLicenseBySkuId, new { userPrincipalName, azureObjectId, settings, skuIdToAdd, skuIdToRemove }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void RemoveLicenseFromUserBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<object, object>(EnviromentHelper.RemoveLicenseFromUserBySkuId, new { userPrincipalName, azureObjectId, settings, skuId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public O365UserLicense[] GetUserO365LicensesExtra(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365UserLicense[], object>(EnviromentHelper.GetUserO365LicensesExtra, new { userPrincipalName, azureObjectId, settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public O365UserLicense[] GetUserO365LicensesSimple(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365UserLicense[], object>(EnviromentHelper.GetUserO365LicensesSimple, new { userPrincipalName, azureObjectId, settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public O365UserLicense GetUserO365LicenseExtra(string userPrincipalName, string azureObjectId, string skuId, OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365UserLicense, object>(EnviromentHelper.GetUserO365LicenseExtra, new { userPrincipalName, azureObjectId, skuId, settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public NewCommerceOffer[] GetNewCommerceOffers(int year, int month)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NewCommerceOffer[], object>(EnviromentHelper.GetNewCommerceOffers, new { year, month }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public NewCommercePrice[] GetNewCommercePriceList(string market)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NewCommercePrice[], object>(EnviromentHelper.GetNewCommercePriceList, new { market }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, OrganizationUser adUser)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetAadUserLocationAttributes, new { userPrincipalName, azureObjectId, o365Settings = settings, adUser }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public O365UserLicense[] GetUsersO365LicensesExtra(OrganizationUser[] users, OrganizationO365Settings settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365UserLicense[], object>(EnviromentHelper.GetUsersO365LicensesExtra, new { users, settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
