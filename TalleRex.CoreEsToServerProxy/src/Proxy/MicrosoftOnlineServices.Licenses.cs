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

        public MosSubscriptionExtra[] GetMosSubscriptionsExtra(OrganizationO365Settings settings) =>
            Post<MosSubscriptionExtra[]>(EnviromentHelper.GetMosSubscriptionsExtra, new { settings });

        public Guid ChangeUserLicenseBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuIdToAdd, Guid skuIdToRemove) =>
            Post<Guid>(EnviromentHelper.ChangeUserLicenseBySkuId, new { userPrincipalName, azureObjectId, settings, skuIdToAdd, skuIdToRemove });

        public void RemoveLicenseFromUserBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<object, object>(EnviromentHelper.RemoveLicenseFromUserBySkuId, new { userPrincipalName, azureObjectId, settings, skuId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public O365UserLicense[] GetUserO365LicensesExtra(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings) =>
            Post<O365UserLicense[]>(EnviromentHelper.GetUserO365LicensesExtra, new { userPrincipalName, azureObjectId, settings });

        public O365UserLicense[] GetUserO365LicensesSimple(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings) =>
            Post<O365UserLicense[]>(EnviromentHelper.GetUserO365LicensesSimple, new { userPrincipalName, azureObjectId, settings });

        public O365UserLicense GetUserO365LicenseExtra(string userPrincipalName, string azureObjectId, string skuId, OrganizationO365Settings settings) =>
            Post<O365UserLicense>(EnviromentHelper.GetUserO365LicenseExtra, new { userPrincipalName, azureObjectId, skuId, settings });

        public NewCommerceOffer[] GetNewCommerceOffers(int year, int month) =>
            Post<NewCommerceOffer[]>(EnviromentHelper.GetNewCommerceOffers, new { year, month });

        public NewCommercePrice[] GetNewCommercePriceList(string market) =>
            Post<NewCommercePrice[]>(EnviromentHelper.GetNewCommercePriceList, new { market });

        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, OrganizationUser adUser) =>
            Post<string>(EnviromentHelper.SetAadUserLocationAttributes, new { userPrincipalName, azureObjectId, o365Settings = settings, adUser });

        public O365UserLicense[] GetUsersO365LicensesExtra(OrganizationUser[] users, OrganizationO365Settings settings) =>
            Post<O365UserLicense[]>(EnviromentHelper.GetUsersO365LicensesExtra, new { users, settings });
    }
}
