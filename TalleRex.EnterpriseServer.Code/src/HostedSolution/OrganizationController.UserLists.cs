using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using TalleRex.Providers.Base.HostedSolution;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the stored user lists of an organization.
public partial class OrganizationController
{
    // The account types the data layer counts as an organization's users (SearchOrganizationAccounts
    // with its mailboxes): users, online mailboxes and every kind of mailbox.
    private static readonly ExchangeAccountType[] OrganizationUserAccountTypes =
    {
        ExchangeAccountType.User, ExchangeAccountType.OnlineMailbox, ExchangeAccountType.Mailbox, ExchangeAccountType.Room,
        ExchangeAccountType.Equipment, ExchangeAccountType.SharedMailbox, ExchangeAccountType.OnlineRoomMailbox,
        ExchangeAccountType.OnlineEquipmentMailbox, ExchangeAccountType.OnlineSharedMailbox
    };

    public List<OrganizationUser> GetOrganizationAllUsersOptimized(int itemId, string accountTypes = null, int organizationLocationId = -1)
    {
        return ReadOrganizationUsers<OrganizationUser>(itemId, accountTypes, organizationLocationId);
    }

    private List<T> ReadOrganizationUsers<T>(int itemId, string accountTypes, int organizationLocationId) where T : OrganizationUser, new()
    {
        var table = new DataTable();
        using (var reader = _dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId,
            accountTypes ?? ToAccountTypesParameter(OrganizationUserAccountTypes), null, null, null))
        {
            table.Load(reader);
        }
        // As the data layer's paged lists read the location: -1 any, 0 none, otherwise that location.
        if (organizationLocationId >= 0)
        {
            foreach (DataRow row in table.Select())
            {
                var location = row["OrganizationLocationId"] is int value ? value : 0;
                if (location != organizationLocationId)
                    table.Rows.Remove(row);
            }
        }
        var users = new List<T>();
        ObjectUtils.FillCollectionFromDataView(users, table.DefaultView);
        return users;
    }

    public OrganizationUserExtra[] GetOrganizationUsersWithLastLoginDate(int itemId)
    {
        // The organization's users with the directory's last logon and password-set times
        // (DateTime.MinValue where the directory has none).
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<OrganizationUserExtra>();
        var logons = GetOrganizationProxy(org.ServiceId).GetOrganizationUserLastLogons(org.OrganizationId) ?? new List<UserWithLastLogonDate>();
        var users = ReadOrganizationUsers<OrganizationUserExtra>(itemId, null, -1);
        foreach (var user in users)
        {
            var logon = logons.FirstOrDefault(l => string.Equals(l.AccountName, user.AccountName, StringComparison.OrdinalIgnoreCase));
            if (logon == null)
                continue;
            user.LastLoginTime = logon.LastLogon;
            user.PasswordLastSet = logon.PasswordLastSet;
        }
        return users.ToArray();
    }

    public Task<OrganizationUser[]> GetOrganizationAllUsers(int itemId)
    {
        return Task.Run(() => GetOrganizationAllUsersOptimized(itemId).ToArray());
    }

    public List<OrganizationUser> GetOrganizationO365Users(int itemId)
    {
        return GetOrganizationAllUsersOptimized(itemId).Where(u => u.IsO365Account).ToList();
    }

    public string[] GetOrganizationPasswordNeverExpiresAccounts(int itemId)
    {
        // The bare logon names (no DOMAIN\ part) of the users whose password never expires, as
        // the directory reports them.
        var org = GetOrganization(itemId);
        if (org == null)
            return Array.Empty<string>();
        var logins = GetOrganizationAllUsersOptimized(itemId).Select(u => new UserWithOrganizationId { AccountName = u.AccountName, OrganizationId = org.OrganizationId }).ToArray();
        if (logins.Length == 0)
            return Array.Empty<string>();
        var users = GetOrganizationProxy(org.ServiceId).GetOrganizationUsersPasswordNeverExpires(logins) ?? Array.Empty<OrganizationUser>();
        return users.Where(u => u != null && u.PasswordNeverExpires)
            .Select(u => GetAccountName(string.IsNullOrEmpty(u.SamAccountName) ? u.AccountName : u.SamAccountName))
            .Where(name => !string.IsNullOrEmpty(name))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }
}
