using System;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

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
    }
}
