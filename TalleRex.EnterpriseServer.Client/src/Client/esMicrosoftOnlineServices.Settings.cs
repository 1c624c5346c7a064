using System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using MsolUserPasswordExpiryInfo = TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esMicrosoftOnlineServices calls of the portal's Azure, Office 365 and organization settings modules: each
    /// posts its arguments, by name, to "esMicrosoftOnlineServices/&lt;method&gt;". The first group is declared by the
    /// enterprise server's controller; the second only by the older web-service generation (TalleRex.EnterpriseServer.WebServices), whose argument
    /// names the bodies keep.
    /// </summary>
    public partial class esMicrosoftOnlineServices
    {
        // The portal's guest-user screen invites without a display name.
        public void InviteGuestUser(Int32 itemId, String emailAddress, String inviteMessage, Int32 expirationTimeInDays, String redirectUrl)
        {
            InviteGuestUser(itemId, emailAddress, inviteMessage, expirationTimeInDays, redirectUrl, null);
        }

        public bool AssignSkypeOnlineUserPlanIfNeed(string offerId, int itemId, int accountId, UserInfo selectedUser)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignSkypeOnlineUserPlanIfNeed"), new { itemId, accountId, selectedUser, offerId }));
            return response.EnsureSuccessWithData();
        }

        public ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeTenantAzureAdmin"), new { itemId, upn, password }));
            return response.EnsureSuccessWithData();
        }

        public void DeleteMsolServicesProperties()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteMsolServicesProperties"), new { }));
            response.EnsureSuccess();
        }

        /// <summary>The id of the first subscription of the organization's Azure plan (esMicrosoftOnlineServices/GetCustomerAzurePlanSubscription), or null.</summary>
        public string GetAzurePlanSubscription(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PartnerSubscription, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetCustomerAzurePlanSubscription"), new { itemId }));
            return response.EnsureSuccessWithData()?.Id;
        }

        /// <summary>The addons of an offer, with their prerequisites as the organization holds them (esMicrosoftOnlineServices/GetO365OfferAddonsWithUsingQuotas).</summary>
        public O365Offer[] GetO365OfferAddons(string offerId, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365Offer[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365OfferAddonsWithUsingQuotas"), new { offerId, itemId }));
            return response.EnsureSuccessWithData();
        }

        public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MsolUserPasswordExpiryInfo, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerPasswordExpiryInfo"), new { serviceId }));
            return response.EnsureSuccessWithData();
        }

        public bool IsExistsMsolServicesProperties()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsExistsMsolServicesProperties"), new { }));
            return response.EnsureSuccessWithData();
        }

        public ResultObject SetO365CustomerPassword(int itemId, string upn, string password, bool isNewCustomer)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365CustomerPassword"), new { itemId, isNewCustomer, upn, password }));
            return response.EnsureSuccessWithData();
        }

        public bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SubscriptionIsAzurePlan"), new { itemId, subscriptionId }));
            return response.EnsureSuccessWithData();
        }

        public ResultObject SuspendAzureSubscription(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SuspendAzureSubscription"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncDomainsWithAAD"), new { itemId, domainsForImportOrNull }));
            return response.EnsureSuccessWithData();
        }
    }
}
