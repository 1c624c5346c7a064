using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    /// <summary>
    /// Surfaces for the Email Triage admin page: per-domain Spam Experts lists,
    /// add/remove actions, and the domain's mail log.
    /// </summary>
    public interface ISpamExpertsTriageService
    {
        /// <summary>Allow/block lists for the domain.</summary>
        SpamExpertsListsResult GetLists(int orgItemId, string domain);

        /// <summary>Add the domain (or an address under it) to the Block list.</summary>
        GuardedActionResult Block(int orgItemId, string domain, string kind, string address, IGuardedActionContext context);

        /// <summary>Add the domain (or an address under it) to the Allow list.</summary>
        GuardedActionResult Allow(int orgItemId, string domain, string kind, string address, IGuardedActionContext context);

        /// <summary>Remove an entry from a list.</summary>
        GuardedActionResult Remove(int orgItemId, string domain, string list, string address, IGuardedActionContext context);

        /// <summary>Mail log for the organization.</summary>
        SpamExpertsMailLogResult GetMailLog(int orgItemId, string sender, string recipient, string messageId, string subjectContains, DateTime? startUtc, DateTime? endUtc, bool onlyHeld, int maxMessages);

        /// <summary>
        /// The organization's domains routed behind Spam Experts.
        /// </summary>
        IReadOnlyList<string> GatewayProtectedDomains(int orgItemId);
    }
}
