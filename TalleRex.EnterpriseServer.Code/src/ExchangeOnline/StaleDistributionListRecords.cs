#nullable enable

using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

/// <summary>
/// Picks the distribution-list records that an Exchange distribution-group sync treats
/// as stale.
/// </summary>
internal static class StaleDistributionListRecords
{
    /// <summary>
    /// Of the records found at the list's mail address, returns the distribution-list
    /// records other than the record of the list being synced.
    /// </summary>
    public static List<ExchangeAccount> Select(
        IEnumerable<ExchangeAccount> accountsWithAddress,
        int listBeingSyncedAccountId)
    {
        // Null entries are skipped. The list being synced is kept out by account id, so it is
        // never returned even though it holds the same address, and records of other account types
        // at that address are left alone.
        return accountsWithAddress
            .Where(a => a is not null
                     && a.AccountType == ExchangeAccountType.DistributionList
                     && a.AccountId != listBeingSyncedAccountId)
            .ToList();
    }
}
