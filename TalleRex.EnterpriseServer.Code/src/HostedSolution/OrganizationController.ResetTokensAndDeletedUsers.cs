using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: password-reset tokens, deleted users, signatures and the
// domain checks.
public partial class OrganizationController
{
    #region Tokens

    public string GeneratePincode()
    {
        return PasswordRestoreCode.GenerateCode();
    }

    public string GetPasswordResetTokenUserName(Guid token)
    {
        var accessToken = GetAccessToken(token, AccessTokenTypes.PasswordReset);
        return accessToken == null ? null : GetAccount(accessToken.ItemId, accessToken.AccountId)?.UserPrincipalName;
    }

    #endregion

    #region Deleted users

    public List<OrganizationUser> GetAccountsDeleted(int itemId)
    {
        return GetOrganizationAccounts(itemId, new[] { ExchangeAccountType.DeletedUser });
    }

    public List<OrganizationDeletedUser> GetOrganizationDeletedUsers(int itemId)
    {
        return GetAccountsDeleted(itemId).Select(account => WithUser(GetDeletedUser(account.AccountId), account)).Where(d => d != null).ToList();
    }

    public OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId)
    {
        var account = GetAccount(itemId, accountId);
        return account == null ? null : WithUser(GetDeletedUser(accountId), account);
    }

    private static OrganizationDeletedUser WithUser(OrganizationDeletedUser deletedUser, OrganizationUser account)
    {
        if (deletedUser != null)
            deletedUser.User = account;
        return deletedUser;
    }

    public Task<int> GetOrganizationDeletedUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetAccountsDeleted(itemId).Count);
    }

    public Task<int> GetOrganizationUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetOrganizationUsers(itemId).Count);
    }

    #endregion

    #region E-mail signatures and disclaimers

    public void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings, bool updateAccountsWithoutSignatures)
    {
        _dataProvider.UpdateOrganizationSettings(itemId, OrganizationSettings.EmailSignatureSettings, ObjectUtils.Serialize(settings));
        if (!updateAccountsWithoutSignatures || settings?.SignatureId == null)
            return;
        // The organization's signature goes to the users and mailboxes that have none of their own.
        var userIds = GetOrganizationUsers(itemId).Select(u => u.AccountId).ToHashSet();
        using var db = _dbContextFactory.Value.Create();
        foreach (var account in db.ExchangeAccounts.Where(a => a.ItemID == itemId && (a.EmailSignatureId == null || a.EmailSignatureId == 0)).ToList())
        {
            if (userIds.Contains(account.AccountID))
                account.EmailSignatureId = settings.SignatureId;
        }
        db.SaveChanges();
    }

    public Task<int[]> GetOrganizationAccountsBySignatureId(int orgItemId, int signatureId)
    {
        using var db = _dbContextFactory.Value.Create();
        return Task.FromResult(db.ExchangeAccounts.Where(a => a.ItemID == orgItemId && a.EmailSignatureId == signatureId).Select(a => a.AccountID).ToArray());
    }

    public Task UpdateEmailSignatureAccounts(int orgItemId, int signatureId, int[] accountIds)
    {
        // The given accounts carry the signature afterwards; the organization's other accounts
        // that carried it lose it.
        var selected = (accountIds ?? Array.Empty<int>()).ToHashSet();
        using var db = _dbContextFactory.Value.Create();
        foreach (var account in db.ExchangeAccounts.Where(a => a.ItemID == orgItemId && (a.EmailSignatureId == signatureId || selected.Contains(a.AccountID))).ToList())
        {
            account.EmailSignatureId = selected.Contains(account.AccountID) ? signatureId : null;
        }
        db.SaveChanges();
        return Task.CompletedTask;
    }

    public Task<int[]> GetOrganizationAccountsByDisclaimerId(int orgItemId, int disclaimerId)
    {
        using var db = _dbContextFactory.Value.Create();
        return Task.FromResult(db.ExchangeAccounts.Where(a => a.ItemID == orgItemId && a.ExchangeDisclaimerId == disclaimerId).Select(a => a.AccountID).ToArray());
    }

    public Task<int[]> GetOrganizationAccountsWithDisclaimer(int orgItemId)
    {
        using var db = _dbContextFactory.Value.Create();
        return Task.FromResult(db.ExchangeAccounts.Where(a => a.ItemID == orgItemId && a.ExchangeDisclaimerId > 0).Select(a => a.AccountID).ToArray());
    }

    #endregion

    #region Domain checks

    public bool CheckDomainUsedByHostedOrganization(int itemId, int domainId)
    {
        var domain = GetOrganizationDomain(itemId, domainId);
        return domain != null && CheckDomainsUsedByHostedOrganization(itemId, new[] { domain.DomainName }).Length > 0;
    }

    public string[] CheckDomainsUsedByHostedOrganization(int itemId, string[] domainNames)
    {
        // A domain is in use when an object of the organization has an address or name in it.
        return (domainNames ?? Array.Empty<string>())
            .Where(name => !string.IsNullOrEmpty(name))
            .Where(name =>
            {
                var objects = _dataProvider.GetOrganizationObjectsByDomain(itemId, name);
                return objects != null && objects.Tables.Cast<global::System.Data.DataTable>().Any(t => t.Rows.Count > 0);
            })
            .ToArray();
    }

    public OrganizationDomainName GetOrganizationOnMicrosoftComDomain(int itemId)
    {
        return GetOrganizationDomains(itemId, false).FirstOrDefault(d => d.DomainName != null && d.DomainName.EndsWith(".onmicrosoft.com", StringComparison.OrdinalIgnoreCase) && d.DomainName.Count(c => c == '.') == 2);
    }

    #endregion
}
