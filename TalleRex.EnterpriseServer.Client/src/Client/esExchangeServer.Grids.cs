using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esExchangeServer calls of the portal's mailbox plan, retention tag and dynamic distribution group grids:
    /// each posts its arguments, by name, to the enterprise server's action of that name.
    /// </summary>
    public partial class esExchangeServer
    {
        public ExchangeMailboxPlan[] GetExchangeMailboxPlans(int itemId, bool archiving)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxPlan[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxPlans"), new { itemId, archiving }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeRetentionPolicyTag[] GetExchangeRetentionPolicyTags(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeRetentionPolicyTag[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeRetentionPolicyTags"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroup[], object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroups"), new { itemId }));
            return response.EnsureSuccessWithData();
        }
    }
}
