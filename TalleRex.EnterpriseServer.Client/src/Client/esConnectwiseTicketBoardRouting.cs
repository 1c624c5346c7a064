/*
 * Client proxy for the server's ticket board routing endpoints: it reads a user's routing policy
 * and adds, updates or deletes routing rules, all through POST requests. Each operation has a
 * blocking method and an awaitable twin, and the two send the same payload to the same relative
 * path, resolved by EnviromentHelper.GetUri. Every call checks the response's IsSuccess flag and
 * throws the exception that response supplies, so callers see failed requests as exceptions rather
 * than as return values.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;

namespace TalleRex.EnterpriseServer.Client
{
    public class esConnectwiseTicketBoardRouting : ServiceProxy
    {
        public TicketBoardRoutingPolicy GetBoardRoutingSettings(int userId)
        {
            // The blocking variant wraps the async request in AsyncHelpers.RunSync. Only userId is
            // posted as the body, typed as object, and response.Data is returned as the policy.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TicketBoardRoutingPolicy, object>(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/GetBoardRoutingSettings"), userId));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Awaitable counterpart of GetBoardRoutingSettings; it awaits the request directly instead
        /// of blocking the calling thread.
        /// </summary>
        public async Task<TicketBoardRoutingPolicy> GetBoardRoutingSettingsAsync(int userId)
        {
            var response = await SendPostRequestAsync<TicketBoardRoutingPolicy, object>(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/GetBoardRoutingSettings"), userId);
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public void AddRule(int userId, RoutingRule rule)
        {
            // Arguments go in an anonymous object, so the body carries named userId and rule
            // fields. No data is read back, only the success flag.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/AddRule"), new { userId, rule }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task AddRuleAsync(int userId, RoutingRule rule)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/AddRule"), new { userId, rule });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public void UpdateRule(int userId, RoutingRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/UpdateRule"), new { userId, rule }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task UpdateRuleAsync(int userId, RoutingRule rule)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/UpdateRule"), new { userId, rule });
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public void DeleteRule(int userId, int ruleId)
        {
            // Deletion posts only the rule's id, not the whole rule, alongside userId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/DeleteRule"), new { userId, ruleId }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task DeleteRuleAsync(int userId, int ruleId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esConnectwiseTicketBoardRouting/DeleteRule"), new { userId, ruleId });
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
