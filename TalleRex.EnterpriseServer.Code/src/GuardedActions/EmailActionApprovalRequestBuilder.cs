using System;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// The target and the summary an approval request carries.
    /// </summary>
    public sealed record ApprovalRequestPlan(String Target, String Summary);

    /// <summary>
    /// Builds an approval request: validates the target of the requested
    /// action and composes the summary that is stored with it.
    /// </summary>
    public sealed class EmailActionApprovalRequestBuilder : IEmailActionApprovalRequestBuilder
    {
        private readonly IEmailActionApprovalFacts facts;

        /// <summary>
        /// Builds the builder.
        /// </summary>
        /// <param name="facts">Organization-scoped read of the target's facts.</param>
        public EmailActionApprovalRequestBuilder(IEmailActionApprovalFacts facts)
        {
            this.facts = facts;
        }

        /// <summary>
        /// Takes a target in the action's own format, validates its syntax and,
        /// for the actions that have one, looks up the message it names - so the
        /// confirmation reader sees what the action would actually do, from a
        /// tenant reading instead of from the requester's own words.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization the action belongs to.</param>
        /// <param name="action">Portal action name.</param>
        /// <param name="target">What the requester typed, in the action's format.</param>
        /// <param name="requestedReason">Why the requester wants the change.</param>
        /// <returns>The canonical target and the summary to store.</returns>
        /// <exception cref="ArgumentException">The action has no target format,
        /// the target is malformed for it, or it names a quarantine message that
        /// is no longer in the quarantine of the organization.</exception>
        public ApprovalRequestPlan Build(Int32 itemId, String action, String target, String requestedReason)
        {
            // Throws ArgumentException on any malformed target before the tenant is touched, so
            // lookups only ever receive validated values.
            ApprovalTarget parsed = EmailActionApprovalRules.ParseTarget(action, target);

            // Quarantine releases and campaign removals look up the message in
            // the tenant. A failed lookup never blocks the request: falling
            // through, the summary says the facts could not be read.
            ApprovalLookup lookup = null;

            // Only these three actions trigger a lookup; every other action leaves lookup null and
            // gets no facts line at all.
            switch (parsed.Action)
            {
                case "ReleaseQuarantineMessage":
                case "ReleaseQuarantineMessageAndAllowSender":
                    // Parts[0] is the whole validated GUID\GUID identity for both release actions.
                    lookup = this.facts.QuarantineMessage(itemId, parsed.Parts[0]);

                    // A message that is gone cannot be released, so the request
                    // is refused now. A lookup that failed (Unavailable) still
                    // lets the request stand.
                    if (lookup.Outcome == ApprovalLookupOutcome.NotFound)
                    {
                        // Only NotFound refuses; Unavailable falls through, so a tenant outage
                        // does not stop a request from being filed.
                        throw new ArgumentException("Exchange Online has no quarantine " +
                            "message with this identity for this organization: it may have been " +
                            "released, deleted or expired.", "target");
                    }
                    break;

                case "RemediateEmail":
                    // Parts[0] is the first of up to 100 ids; the facts shown are for it alone.
                    lookup = this.facts.CampaignMessage(itemId, parsed.Parts[0]);
                    break;
            }

            // Facts are used only on Found, so Unavailable and NotFound both yield null facts
            // here.
            ApprovalMessageFacts messageFacts = lookup != null && lookup.Outcome == ApprovalLookupOutcome.Found ? lookup.Facts : null;

            String headline = EmailActionApprovalRules.Headline(parsed, messageFacts);

            // No lookup gives no facts line; a lookup that read nothing says
            // the details could not be read.
            String factsLine = EmailActionApprovalRules.FactsLine(messageFacts, lookup != null);

            // With several ids, the prefix is rewritten so the reader knows the line describes
            // only the first one; it depends on FactsLine starting with "Message (".
            if (messageFacts != null && parsed.Action == "RemediateEmail" && parsed.Parts.Count > 1)
            {
                factsLine = factsLine?.Replace("Message (", "First of the messages (");
            }

            // The canonical form, not the raw text, is what gets stored and executed.
            return new ApprovalRequestPlan(parsed.Canonical,
                EmailActionApprovalRules.Compose(headline, factsLine, requestedReason));
        }
    }
}
