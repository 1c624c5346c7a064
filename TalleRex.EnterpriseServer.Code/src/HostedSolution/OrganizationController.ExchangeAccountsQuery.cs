using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public partial class OrganizationController
{
    /// <summary>
    /// The organization's stored accounts as a query over the ExchangeAccountsDecrypted view (plain text only
    /// while the database key is open: the caller materialises it inside OpenCryptoKey).
    /// </summary>
    public static IQueryable<ExchangeAccount> GetOrganizationExchangeAccounts(int itemId, EnterpriseServerContext dbContext)
    {
        return dbContext.ExchangeAccountsDecrypted
            .Where(a => a.ItemID == itemId)
            .Select(a => new ExchangeAccount
            {
                AccountId = a.AccountID,
                ItemId = a.ItemID,
                AccountType = (ExchangeAccountType)a.AccountType,
                AccountName = a.AccountName,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress,
                UserPrincipalName = a.UserPrincipalName,
                SamAccountName = a.SamAccountName,
                AzureObjectId = a.AzureObjectId,
                IsO365Account = a.IsO365Account,
                MailboxPlanId = a.MailboxPlanId,
                SubscriberNumber = a.SubscriberNumber,
                AccountStatus = (ExchangeAccountStatus)a.AccountStatus,
                LevelId = a.LevelID,
                IsVIP = a.IsVIP,
                PeerId = a.PeerId,
            });
    }
}
