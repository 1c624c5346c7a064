using System;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Calls of IMicrosoftOnlineServices that the enterprise server's Azure, consent and Intune code makes: each posts its
    /// arguments under the provider method's parameter names and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public void GrantAdminConsent(string tenantId, string appId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GrantAdminConsent, new { tenantId, appId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public Recommendation[] GetAdvisorRecommendations(string tenantId, string subscriptionId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Recommendation[], object>(EnviromentHelper.GetAdvisorRecommendations, new { tenantId, subscriptionId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<NewCreatedSubscription> CreateSubscriptionInAzurePlanAsync(OrganizationO365Settings settings, string subscriptionFriendlyName, string aliasForNewSubscription)
        {
            var response = await SendPostRequestAsync<NewCreatedSubscription, object>(EnviromentHelper.CreateSubscriptionInAzurePlan, new { settings, subscriptionFriendlyName, aliasForNewSubscription });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<Guid> CreateIntuneWinAppAsync(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneWinAppConfig appConfig)
        {
            var response = await SendPostRequestAsync<Guid, object>(EnviromentHelper.CreateIntuneWinApp, new { settings, appInfo, appConfig });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<string> UpdateIntuneWinAppAsync(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneWinAppConfig appConfig)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.UpdateIntuneWinApp, new { settings, appInfo, appConfig });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<Guid> CreateIntuneMicrosoft365AppAsync(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneMicrosoft365AppConfig appConfig)
        {
            var response = await SendPostRequestAsync<Guid, object>(EnviromentHelper.CreateIntuneMicrosoft365App, new { settings, appInfo, appConfig });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task UpdateIntuneMicrosoft365AppAsync(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneMicrosoft365AppConfig appConfig)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.UpdateIntuneMicrosoft365App, new { settings, appInfo, appConfig });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task AddMemberToGroupAsync(OrganizationO365Settings settings, string groupId, string memberId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.AddMemberToGroup, new { settings, groupId, memberId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task RemoveMemberFromGroupAsync(OrganizationO365Settings settings, string groupId, string memberId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.RemoveMemberFromGroup, new { settings, groupId, memberId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<AuthMethod[]> GetUserAuthMethodsAsync(OrganizationO365Settings settings, string userPrincipalName)
        {
            var response = await SendPostRequestAsync<AuthMethod[], object>(EnviromentHelper.GetUserAuthMethods, new { settings, userPrincipalName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<EmailAuthMethod> CreateEmailAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string emailAddress)
        {
            var response = await SendPostRequestAsync<EmailAuthMethod, object>(EnviromentHelper.CreateEmailAuthMethod, new { settings, userPrincipalName, emailAddress });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task DeleteEmailAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string emailMethodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteEmailAuthMethod, new { settings, userPrincipalName, emailMethodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<PhoneAuthMethod> CreatePhoneAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType)
        {
            var response = await SendPostRequestAsync<PhoneAuthMethod, object>(EnviromentHelper.CreatePhoneAuthMethod, new { settings, userPrincipalName, phoneNumber, phoneType });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task DeletePhoneAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeletePhoneAuthMethod, new { settings, userPrincipalName, phoneMethodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task PhoneAuthMethodEnableSmsSignInAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.PhoneAuthMethodEnableSmsSignIn, new { settings, userPrincipalName, phoneMethodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task PhoneAuthMethodDisableSmsSignInAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.PhoneAuthMethodDisableSmsSignIn, new { settings, userPrincipalName, phoneMethodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<TemporaryAccessPassAuthMethod> CreateTemporaryAccessPassAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime)
        {
            var response = await SendPostRequestAsync<TemporaryAccessPassAuthMethod, object>(EnviromentHelper.CreateTemporaryAccessPassAuthMethod, new { settings, userPrincipalName, lifeTimeMinutes, isUsableOnce, startDateTime });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task DeleteTemporaryAccessPassAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string temporaryAccessPassMethodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteTemporaryAccessPassAuthMethod, new { settings, userPrincipalName, temporaryAccessPassMethodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task DeleteFido2AuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteFido2AuthMethod, new { settings, userPrincipalName, methodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task DeleteMicrosoftAuthenticatorMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteMicrosoftAuthenticatorMethod, new { settings, userPrincipalName, methodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task DeleteSoftwareOathMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteSoftwareOathMethod, new { settings, userPrincipalName, methodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task DeleteWindowsHelloForBusinessMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteWindowsHelloForBusinessMethod, new { settings, userPrincipalName, methodId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<string> AddOrUpdateMfaClientPasswordAsync(string tenantId, string secret)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.AddOrUpdateMfaClientPassword, new { tenantId, secret });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<string> BeginTwoWayAuthenticationAsync(string tenantId, string azureMfaClientSecret, string userPrincipalName)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.BeginTwoWayAuthentication, new { tenantId, azureMfaClientSecret, userPrincipalName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string InviteGuestUser(OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl, string displayName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.InviteGuestUser, new { o365Settings, email, inviteMessage, redirectUrl, displayName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task SetGuestUserDisplayNameAsync(OrganizationO365Settings o365Settings, string objectId, string displayName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.SetGuestUserDisplayName, new { o365Settings, objectId, displayName });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public GuestUser[] GetGuestUsersExt(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GuestUser[], OrganizationO365Settings>(EnviromentHelper.GetGuestUsersExt, o365Settings));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void UpdateSubscriptionQuantity(OrganizationO365Settings orgSettings, string subscriptionId, int quantity,
            SubscriptionStateAction subscriptionAction, int maxAllowedValue)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSubscriptionQuantity,
                new { orgSettings, subscriptionId, quantity, subscriptionAction, maxAllowedValue }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void CreatMosOrder(OrganizationO365Settings orgSettings, O365Offer offer, int quantity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreatMosOrder, new { orgSettings, offer, quantity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public VerifiedIdIssuanceResult CreateVerifiedIdIssuanceRequest(VerifiedIdIssuerConfig cfg, VerifiedIdClaims claims, string state, string callbackApiKey, string pinCode)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VerifiedIdIssuanceResult, object>(EnviromentHelper.CreateVerifiedIdIssuanceRequest, new { cfg, claims, state, callbackApiKey, pinCode }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public VerifiedIdPresentationResult CreateVerifiedIdPresentationRequest(VerifiedIdIssuerConfig cfg, string state, string callbackApiKey, int matchConfidenceThreshold = 70)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VerifiedIdPresentationResult, object>(EnviromentHelper.CreateVerifiedIdPresentationRequest, new { cfg, state, callbackApiKey, matchConfidenceThreshold }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
