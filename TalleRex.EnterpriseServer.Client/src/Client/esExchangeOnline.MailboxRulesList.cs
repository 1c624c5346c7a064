using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The mailbox rules list of the portal's Exchange Online rules grid, on the route its name gives.
    /// </summary>
    public partial class esExchangeOnline
    {
        public ExchangeOnlineMailboxRule[] GetExchangeOnlineMailboxRules(int? itemId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxRule[], object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxRules"), new { itemId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
