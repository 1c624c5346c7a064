using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The Exchange Online mailbox rule calls of the portal's rule editor and list: each posts its arguments, by name, to
    /// "esExchangeOnline/&lt;method&gt;" (declared by the older web-service generation, TalleRex.EnterpriseServer.WebServices).
    /// </summary>
    public partial class esExchangeOnline
    {
        public int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/AddExchangeOnlineMailboxRule"), mailboxRule));
            return response.EnsureSuccessWithData();
        }

        public int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/UpdateExchangeOnlineMailboxRule"), mailboxRule));
            return response.EnsureSuccessWithData();
        }

        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/DeleteExchangeOnlineMailboxRule"), new { mailboxRuleId }));
            return response.EnsureSuccessWithData();
        }

        public int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxOrgRulesCount"), new { itemId, includeExchangeGlobalRules }));
            return response.EnsureSuccessWithData();
        }

        // The rule editor opens a rule by its id alone (no organization: the server checks the rule's own).
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule)
        {
            return GetExchangeOnlineMailboxRule(null, mailboxRuleId, isGlobalRule);
        }
        // The mail flow page's form (the older server's five arguments): the forwarding address is an account of the
        // organization, no outside SMTP address.
        public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth)
        {
            SetForwardingAddress(itemId, accountName, enableForwarding, forwardingAccountName, null, forwardToBoth);
        }
    }
}
