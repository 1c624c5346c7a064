using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Transport-rule reads shared by the Exchange and Exchange Online controllers.
    /// </summary>
    public static class ExchangeCommonHelper
    {
        /// <summary>
        /// The lowest and highest priority, and the count, of the transport rules stored for the organization
        /// (the ExchangeTransportRules rows of its item and kind); all zero when none is stored. The caller's task
        /// manager is taken as the callers hand it on; the read writes nothing to the task.
        /// </summary>
        public static ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365, ITaskManager taskManager, IDataProvider dataProvider)
        {
            List<ExchangeTransportRuleDbModel> rules = dataProvider.GetExchangeTransportRule(itemId, isO365) ?? new List<ExchangeTransportRuleDbModel>();
            if (rules.Count == 0)
                return new ExchangeTransportRuleMinMaxPriorityModel();

            return new ExchangeTransportRuleMinMaxPriorityModel
            {
                MinPriority = rules.Min(r => r.Priority),
                MaxPriority = rules.Max(r => r.Priority),
                TransportRulesCount = rules.Count
            };
        }
    }
}
