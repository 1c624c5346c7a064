using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    // Only the hash is stored (ExchangeAccounts.RdsToken/RdsTokenExpirationDate, Migration4061); the expiration date is
    // cleared (no expiry) with each new token.
    public void SetExchangeAccountsRdsToken(int accontId, string tokenHash)
    {
        using var db = _dbContextFactory.Value.Create();
        var account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accontId);
        if (account == null)
            return;
        account.RdsToken = string.IsNullOrEmpty(tokenHash) ? null : tokenHash;
        account.RdsTokenExpirationDate = null;
        db.SaveChanges();
    }

    // The organization's account whose account name or principal name is the login holds
    // the same hash, and its expiration date (when one is stored) has not passed.
    public ValidateRdsTokenResult ValidateRdsToken(string login, string tokenHash, int orgItemId)
    {
        var result = new ValidateRdsTokenResult();
        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(tokenHash))
            return result;
        using var db = _dbContextFactory.Value.Create();
        var account = db.ExchangeAccounts
            .Where(a => a.ItemID == orgItemId && (a.AccountName == login || a.UserPrincipalName == login))
            .Select(a => new { a.AccountID, a.RdsToken, a.RdsTokenExpirationDate })
            .FirstOrDefault();
        if (account == null || !string.Equals(account.RdsToken, tokenHash, StringComparison.Ordinal))
            return result;
        if (account.RdsTokenExpirationDate.HasValue && account.RdsTokenExpirationDate.Value < DateTime.UtcNow)
            return result;
        result.IsValid = true;
        result.AccountId = account.AccountID;
        return result;
    }
}
