using System;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// What the Exchange Online mailbox-rule tasks share: taking a rule off a mailbox (ExchangeOnlineMailboxRuleApplyToAllTask
    /// removes a rule's old association before it adds the rule again).
    /// </summary>
    public abstract class ExchangeOnlineMailboxRuleTaskBase : SchedulerTask
    {
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;

        protected ExchangeOnlineMailboxRuleTaskBase(Defer<IExchangeOnlineController> exchangeOnlineController)
        {
            _exchangeOnlineController = exchangeOnlineController;
        }

        /// <summary>
        /// The mailbox's rule of the same name (ignoring case) is dissociated, as MailboxRuleRemoveFromAllTask does;
        /// a mailbox without it is left as it is.
        /// </summary>
        protected void RemoveAssociation(ExchangeOnlineMailboxTableItem mailbox, ExchangeOnlineMailboxRule rule)
        {
            var associated = _exchangeOnlineController.Value.GetExchangeOnlineMailboxAssociatedRules(mailbox.AccountId).ToArray();
            var match = Array.Find(associated,
                r => r.MailboxRuleName.Equals(rule.MailboxRuleName, StringComparison.InvariantCultureIgnoreCase));
            if (match != null)
            {
                _exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(mailbox.AccountId, new[] { match.Identity });
            }
        }
    }
}
