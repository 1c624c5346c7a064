/*
 * Keeps the stored transport-rule records for an item in step with a list of rules, and offers
 * single-record add, update, enabled-flag and remove calls plus a priority summary. Every method
 * catches its own exceptions, writes them to the Windows event log through EventLoggerHelper and
 * to the task manager, and returns normally instead of rethrowing. Methods that take an identity
 * string silently do nothing when it is not a GUID. Where Lazy parameters are passed, the data
 * provider and task manager are created only when a step first uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Common
{
    public static class ExchangeCommonHelper
    {
        public static void AssociateTransportRules(int itemId, List<ExchangeTransportRuleDbModel> rules, bool isO365, 
            Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            try
            {
                // A null list returns before the data provider is touched, which leaves stored
                // rules as they are. An empty list instead removes every stored rule for the item.
                if (rules == null)
                {
                    return;
                }

                // The sync compares GUID sets. With stored {A, B} and list {B, C}, A is removed, C
                // is added and B is updated.
                var rulesIds = rules.Select(x => x.IdentityGuid).ToList();

                var rulesInDbIds = dataProvider.Value.GetExchangeTransportRule(itemId, isO365).Select(x => x.IdentityGuid).ToList();

                // This query is deferred, so each later enumeration or Contains call evaluates it
                // again against the unchanged rulesIds.
                var removeRulesIds = rulesInDbIds.Where(x => !rulesIds.Contains(x));

                foreach (var rrId in removeRulesIds)
                {
                    dataProvider.Value.RemoveExchangeTransportRule(rrId);
                }

                // Each new rule is tied to itemId before it is stored.
                foreach (var rrId in rulesIds.Where(x => !rulesInDbIds.Contains(x)))
                {
                    var remoteRule = rules.First(x => x.IdentityGuid == rrId);
                    remoteRule.ItemID = itemId;
                    dataProvider.Value.AddExchangeTransportRule(remoteRule);
                }

                // Stored ids that survive removal are exactly those also in the list, so First
                // always finds a match here.
                foreach (var rrId in rulesInDbIds.Where(x => !removeRulesIds.Contains(x)))
                {
                    var remoteRule = rules.First(x => x.IdentityGuid == rrId);
                    remoteRule.ItemID = itemId;
                    dataProvider.Value.UpdateExchangeTransportRule(remoteRule);
                }
            }
            catch (Exception exception)
            {
                // An exception ends the sync where it occurred. Removals, adds or updates already
                // passed to the data provider are not rolled back here.
                var message = "Error on assocation of transport rules. " +
                                          "ItemId:'" + itemId + "'. " +
                                          "Message: '" + exception.Message + "'.";

                EventLoggerHelper.WriteError(exception, message);
                taskManager.Value.WriteError(exception, message);
            }
        }

        public static void AddAssociationTransportRule(string identity, ExchangeTransportRuleDbModel rule, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            try
            {
                // A non-GUID identity skips the insert without logging. A valid one overwrites any
                // IdentityGuid already on the rule.
                if (Guid.TryParse(identity, out var identityGuid))
                {
                    rule.IdentityGuid = identityGuid;
                    dataProvider.Value.AddExchangeTransportRule(rule);
                }
            }
            catch (Exception exception)
            {
                var message = "Error on adding assocation of transport rule. " +
                                          "Identity:'" + identity + "'. " +
                                          "Message: '" + exception.Message + "'.";


                EventLoggerHelper.WriteError(exception, message);
                taskManager.Value.WriteError(exception, message);
            }
        }

        public static void UpdateAssociationTransportRule(ExchangeTransportRuleDbModel rule, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            try
            {
                // The rule is passed on as given, because ItemID and IdentityGuid are not set
                // here, unlike in AssociateTransportRules.
                dataProvider.Value.UpdateExchangeTransportRule(rule);
            }
            catch (Exception exception)
            {
                var message = "Error on updating assocation of transport rule. " +
                              "Identity:'" + rule.Id + "'. " +
                              "Message: '" + exception.Message + "'.";

                EventLoggerHelper.WriteError(exception, message);
                taskManager.Value.WriteError(exception, message);
            }
        }

        public static void UpdateAssociationTransportRuleEnabledFieldOnly(string identity, bool enabled, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            try
            {
                // Nothing is called when identity is not a GUID.
                if (Guid.TryParse(identity, out var identityGuid))
                {
                    dataProvider.Value.UpdateExchangeTransportRuleEnabledFieldOnly(identityGuid, enabled);
                }
            }
            catch (Exception exception)
            {
                var message = "Error on updating assocation of transport rule enabled field only. " +
                                          "Identity:'" + identity + "'. " +
                                          "Message: '" + exception.Message + "'.";

                EventLoggerHelper.WriteError(exception, message);
                taskManager.Value.WriteError(exception, message);
            }
        }

        public static void RemoveAssociationTransportRule(int itemId, string identity, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            try
            {
                if (Guid.TryParse(identity, out var identityGuid))
                {
                    dataProvider.Value.RemoveExchangeTransportRule(identityGuid);
                }
            }
            catch (Exception exception)
            {
                var message = "Error on removing assocation of transport rule. " +
                                          "Identity:'" + identity + "'. " +
                                          "Message: '" + exception.Message + "'.";

                EventLoggerHelper.WriteError(exception, message);
                taskManager.Value.WriteError(exception, message);
            }
        }

        /// <summary>
        /// The provider and task manager come in directly rather than lazily, so the caller has
        /// already created both.
        /// </summary>
        public static ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365, ITaskManager taskManager, IDataProvider dataProvider)
        {
            var rulesMinMaxModel = new ExchangeTransportRuleMinMaxPriorityModel()
            {
                MinPriority = 0,
                MaxPriority = 0,
                TransportRulesCount = 0,
            };

            try
            {
                var rules = dataProvider.GetExchangeTransportRule(itemId, isO365);

                // No rules, or an exception such as a failed query, yields the model with every
                // field at zero.
                if (rules.Count == 0)
                {
                    return rulesMinMaxModel;
                }

                rulesMinMaxModel.TransportRulesCount = rules.Count;
                // Priorities run from 0 to count minus one, so MinPriority stays 0. For 5 rules
                // the model holds count 5 and MaxPriority 4.
                rulesMinMaxModel.MaxPriority = rules.Count - 1;
            }

            catch (Exception exception)
            {
                var message = "Error on get max min priority of transport rules. " +
                              "ItemID:'" + itemId + "'. Message: '" + exception.Message + "'.";

                EventLoggerHelper.WriteError(exception, message);
                taskManager.WriteError(exception, message);
            }

            return rulesMinMaxModel;


        }
    }
}
