/*
 * Decides whether an on-premises Exchange mail-flow read must be refused, returning a message that
 * redirects the caller to Exchange Online operations, or null to let the read go ahead.
 */
using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

public static class OnPremisesMailFlowGuard
{
    public static string Refusal(bool accountFound,
        ExchangeAccountType? accountType,
        string userPrincipalName,
        int exchangeServiceId)
    {
        if (!accountFound)
            return "The account is not an account of this organization.";

        // A blank name falls back to a generic label, so the message always names something.
        var label = string.IsNullOrWhiteSpace(userPrincipalName)
            ? "this mailbox"
            : userPrincipalName.Trim();

        string reason = null;
        // The online-mailbox check comes first, so it wins even when a positive service id exists.
        if (accountType.HasValue && accountType.Value.IsOnlineMailboxType())
            reason = $"{label} is an Exchange Online (Microsoft 365) mailbox";
        else if (exchangeServiceId <= 0)
            reason = "this organization has no on-premises Exchange service";

        if (reason != null)
            return $"This read is for on-premises Exchange mailboxes only, and {reason}. " +
                   $"Use esExchangeOnline GetMailboxMailFlow with identity '{label}' " +
                   "for forwarding (ForwardingAddress, ForwardingSmtpAddress, DeliverToMailboxAndForward) and " +
                   "esExchangeOnline GetExchangeOnlineMailboxAssociatedRules with the same accountId for its inbox rules.";

        // Null means no refusal.
        return null;
    }
}
