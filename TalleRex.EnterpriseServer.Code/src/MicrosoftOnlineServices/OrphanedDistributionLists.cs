using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    internal static class OrphanedDistributionLists
    {
        // Below this many strays a change is tolerated even when the
        // tenant is small and several orphans are a real share of it
        internal const int SmallChangeAllowance = 10;

        // More than this share of the known distribution lists missing
        // from the live tenant usually means a damaged read rather
        // than a real cleanup; refuse the change and say so
        internal const double MaxOrphanShare = 0.5;

        // Distribution lists present in the BRILALIN database but absent
        // from the live Exchange Online tenant.
        // listsInDb       - the stored mailboxes of type DL
        // storedAddresses - every address stored for a mailbox id:
        //                   its primary plus any additional aliases
        // livePrimaryAddresses - the primary addresses the tenant
        //                   reported, including smtp-prefixed aliases
        public static List<ExchangeAccount> FindCandidates(
            IEnumerable<ExchangeAccount> listsInDb,
            Func<int, IEnumerable<string>> storedAddresses,
            IEnumerable<string> livePrimaryAddresses)
        {
            var live = new HashSet<string>(
                livePrimaryAddresses
                    .Select(Normalize)
                    .Where(a => a != null),
                StringComparer.OrdinalIgnoreCase);

            // A stored list survives if any one of its addresses, primary or alias, appears live;
            // only a list with no match at all becomes a candidate. A null alias source counts as
            // no aliases.
            return listsInDb.Where(list =>
                    !new[] { list.PrimaryEmailAddress }
                        .Concat(storedAddresses(list.AccountId) ?? Enumerable.Empty<string>())
                        .Select(Normalize)
                        .Any(address => address != null && live.Contains(address)))
                .ToList();
        }

        // Empty when the cleanup may proceed; otherwise the reason to
        // refuse it. An empty live list against a populated database is
        // far more likely an access problem than an empty tenant
        public static string RefusalReason(int listsInDbCount, int liveListCount,
            int candidateCount)
        {
            // Nothing to remove means nothing to refuse, even when the live read came back empty.
            if (candidateCount == 0)
                return null;

            // Checked before the share test so an empty live read is refused even for a tenant
            // with ten or fewer lists.
            if (liveListCount == 0)
                return $"Exchange Online returned no distribution lists while the database " +
                    $"has {listsInDbCount}; nothing was removed";

            // Both limits must be exceeded to refuse: 11 of 20 missing is refused, 11 of 30
            // passes, and 10 of 12 passes under the allowance.
            if (candidateCount > SmallChangeAllowance &&
                candidateCount > listsInDbCount * MaxOrphanShare)
                return $"{candidateCount} of {listsInDbCount} distribution lists were " +
                    $"not found in Exchange Online; that looks like an incomplete read, " +
                    $"so nothing was removed";

            return null;
        }

        private static string Normalize(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return null;

            // Substring(5) removes exactly the five characters of "smtp:"; an address that is only
            // "smtp:" normalizes to an empty string, which matches nothing.
            var trimmed = address.Trim();
            return trimmed.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase)
                ? trimmed.Substring(5)
                : trimmed;
        }
    }
}
