using System;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>What a tenant lookup found, or why it could not.</summary>
    public enum ApprovalLookupOutcome
    {
        /// <summary>
        /// The lookup read the target; Facts holds what it read.
        /// </summary>
        Found,

        /// <summary>The lookup ran and confirmed nothing is there, e.g. the
        /// message is no longer in the quarantine. Distinct from Unavailable,
        /// which means the lookup could not be read.</summary>
        NotFound,

        /// <summary>The tenant could not be read. The request is still
        /// submittable, and the summary says the facts could not be read.</summary>
        Unavailable
    }

    /// <summary>The result of a tenant lookup that precedes an approval.</summary>
    /// <param name="Outcome">What the lookup found.</param>
    /// <param name="Facts">The facts, when found.</param>
    public sealed record ApprovalLookup(ApprovalLookupOutcome Outcome, ApprovalMessageFacts Facts);

    /// <summary>
    /// Reads, from the tenant, the facts about what an approved action would
    /// affect - message metadata for a quarantine release, the current
    /// sender of a campaign - and never writes anywhere.
    /// </summary>
    public interface IEmailActionApprovalFacts
    {
        /// <summary>
        /// Reads a quarantine message's sender, subject, recipients and
        /// quarantine type through the organization's own Exchange Online
        /// account by Identity. Never throws: a failed read is Unavailable.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization.</param>
        /// <param name="identity">Quarantine message Identity, GUID\GUID.</param>
        /// <returns>The lookup.</returns>
        ApprovalLookup QuarantineMessage(Int32 itemId, String identity);

        /// <summary>
        /// Reads the first message of a campaign from the remediation purview
        /// endpoint, to show who sent it and how many recipients it has.
        /// </summary>
        /// <param name="itemId">Composite service id of the organization.</param>
        /// <param name="networkMessageId">GUID of the campaign's first message.</param>
        /// <returns>The lookup.</returns>
        ApprovalLookup CampaignMessage(Int32 itemId, String networkMessageId);
    }
}
