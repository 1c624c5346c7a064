using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: users whose password expires, from the server agent's
// GetOrganizationUsersWithExpiredPassword, joined to the stored accounts so callers get the panel's ids.
public partial class OrganizationController
{
    // The agent's call gives the window before expiry; the window after expiry is applied to the directory's
    // RealPasswordExpirationDateTime where it is known (MinValue = unknown, kept). Users the panel does not hold are left out.
    public Task<List<OrganizationUser>> GetOrganizationUsersWithExpiredPassword(int itemId, int daysBeforeExpiration, int daysAfterExpiration, int defaultMaxDays)
    {
        return Task.Run(() =>
        {
            var earliest = DateTime.Now.AddDays(-daysAfterExpiration);
            return JoinExpiringUsers(itemId, daysBeforeExpiration, defaultMaxDays)
                .Where(p => p.user.RealPasswordExpirationDateTime == DateTime.MinValue || p.user.RealPasswordExpirationDateTime >= earliest)
                .Select(p => FillFromDbAccount(p.user, p.stored))
                .ToList();
        });
    }

    // The stored accounts with the AutoRenewPassword flag (ExchangeAccount, GetAllOrganizationAccounts) among the agent's expiring users within autoRenewDays,
    // with the organization's MaxPasswordAge as the default password age.
    public Task<List<OrganizationUser>> GetOrganizationUsersWithPasswordForRenew(int itemId, int autoRenewDays)
    {
        return Task.Run(() =>
        {
            var maxAge = GetOrganizationPasswordSettings(itemId)?.MaxPasswordAge ?? 0;
            var autoRenewIds = GetAllOrganizationAccounts(itemId).Where(a => a.AutoRenewPassword == true).Select(a => a.AccountId).ToHashSet();
            return JoinExpiringUsers(itemId, autoRenewDays, maxAge)
                .Where(p => autoRenewIds.Contains(p.stored.AccountId))
                .Select(p => FillFromDbAccount(p.user, p.stored))
                .ToList();
        });
    }

    private List<(OrganizationUser user, OrganizationUser stored)> JoinExpiringUsers(int itemId, int daysBeforeExpiration, int defaultMaxDays)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return new List<(OrganizationUser, OrganizationUser)>();
        var stored = GetOrganizationUsers(itemId)
            .Where(a => !string.IsNullOrEmpty(a.AccountName))
            .GroupBy(a => a.AccountName, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var users = GetOrganizationProxy(org.ServiceId).GetOrganizationUsersWithExpiredPassword(org.OrganizationId, daysBeforeExpiration, defaultMaxDays) ?? new List<OrganizationUser>();
        return users
            .Where(u => u?.AccountName != null && stored.ContainsKey(u.AccountName))
            .Select(u => (u, stored[u.AccountName]))
            .ToList();
    }
}
