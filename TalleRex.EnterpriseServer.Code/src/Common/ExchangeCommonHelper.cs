using System;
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

        // The stored rules' association with the online ones (TalleRex's ExchangeCommonHelper): each failure is written to the
        // task and the caller goes on, as the online change has already been made.

        /// <summary>
        /// Makes the stored rules of the item match the given list by identity GUID: stored rules not in it are removed,
        /// new ones added, the rest updated (each taking the item's id). A null list leaves them unchanged.
        /// </summary>
        public static void AssociateTransportRules(int itemId, List<ExchangeTransportRuleDbModel> rules, bool isO365, ITaskManager taskManager, IDataProvider dataProvider)
        {
            try
            {
                if (rules == null)
                    return;

                var rulesIds = rules.Select(x => x.IdentityGuid).ToList();
                var rulesInDbIds = dataProvider.GetExchangeTransportRule(itemId, isO365).Select(x => x.IdentityGuid).ToList();
                var removeRulesIds = rulesInDbIds.Where(x => !rulesIds.Contains(x)).ToList();

                foreach (var id in removeRulesIds)
                    dataProvider.RemoveExchangeTransportRule(id);

                foreach (var id in rulesIds.Where(x => !rulesInDbIds.Contains(x)))
                {
                    var rule = rules.First(x => x.IdentityGuid == id);
                    rule.ItemID = itemId;
                    dataProvider.AddExchangeTransportRule(rule);
                }

                foreach (var id in rulesInDbIds.Where(x => !removeRulesIds.Contains(x)))
                {
                    var rule = rules.First(x => x.IdentityGuid == id);
                    rule.ItemID = itemId;
                    dataProvider.UpdateExchangeTransportRule(rule);
                }
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Error on assocation of transport rules. ItemId:'" + itemId + "'. Message: '" + exception.Message + "'.");
            }
        }

        /// <summary>Stores the rule under the online identity; an identity that is no GUID is skipped.</summary>
        public static void AddAssociationTransportRule(string identity, ExchangeTransportRuleDbModel rule, ITaskManager taskManager, IDataProvider dataProvider)
        {
            try
            {
                if (Guid.TryParse(identity, out var identityGuid))
                {
                    rule.IdentityGuid = identityGuid;
                    dataProvider.AddExchangeTransportRule(rule);
                }
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Error on adding assocation of transport rule. Identity:'" + identity + "'. Message: '" + exception.Message + "'.");
            }
        }

        public static void UpdateAssociationTransportRule(ExchangeTransportRuleDbModel rule, ITaskManager taskManager, IDataProvider dataProvider)
        {
            try
            {
                dataProvider.UpdateExchangeTransportRule(rule);
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Error on updating assocation of transport rule. Identity:'" + rule.Id + "'. Message: '" + exception.Message + "'.");
            }
        }

        public static void UpdateAssociationTransportRuleEnabledFieldOnly(string identity, bool enabled, ITaskManager taskManager, IDataProvider dataProvider)
        {
            try
            {
                if (Guid.TryParse(identity, out var identityGuid))
                    dataProvider.UpdateExchangeTransportRuleEnabledFieldOnly(identityGuid, enabled);
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Error on updating assocation of transport rule enabled field only. Identity:'" + identity + "'. Message: '" + exception.Message + "'.");
            }
        }

        public static void RemoveAssociationTransportRule(int itemId, string identity, ITaskManager taskManager, IDataProvider dataProvider)
        {
            try
            {
                if (Guid.TryParse(identity, out var identityGuid))
                    dataProvider.RemoveExchangeTransportRule(identityGuid);
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Error on removing assocation of transport rule. Identity:'" + identity + "'. Message: '" + exception.Message + "'.");
            }
        }
    }
}
