/*
 * Reads mailbox statistics for an organization's Exchange Online tenant, and matches tenant
 * mailboxes against the accounts stored for that organization. Each public call resolves the
 * organization from itemId. It builds credentials from the organization's default domain and calls
 * the server picked by its package. Matching loads the stored accounts flagged as Office 365
 * accounts and copies their location, id and type onto the mailboxes they match.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxStatistics(credentials, identity);
        }

        public ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(int itemId, string[] identities)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxesStatistics(credentials, identities);
        }

        /// <summary>
        /// Every method in this class uses this lookup. It throws when itemId matches no
        /// organization, instead of returning null, so callers can read org.DefaultDomain and
        /// org.PackageId directly.
        /// </summary>
        private Organization GetOrganization(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
            {
                throw new System.NullReferenceException("Organization not found");
            }
            return org;
        }

        public List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes = "")
        {
            var dbUsers = new List<ExchangeAccount>();
            // A null or empty accountTypes falls back to the five mailbox-style types below;
            // otherwise the string is passed on unchanged. Both branches keep only rows whose
            // IsO365Account column equals 1.
            if (string.IsNullOrEmpty(accountTypes))
            {
                var types = new[]
                {
                    ExchangeAccountType.Mailbox,
                    ExchangeAccountType.User,
                    ExchangeAccountType.Kiosk,
                    ExchangeAccountType.Annual,
                    ExchangeAccountType.Monthly
                };
                dbUsers = _exchangeServerController.Value.SearchAccountsByTypes(itemId, types, nameof(ExchangeAccount.IsO365Account), "1", string.Empty);
            }
            else
            {
                dbUsers = _exchangeServerController.Value.SearchAccountsByTypes(itemId, accountTypes, nameof(ExchangeAccount.IsO365Account), "1", string.Empty);
            }
            return dbUsers;
        }

        private IEnumerable<ExchangeOnlineMailboxTableItem> IntersectWithPremisesAccounts(int itemId, IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes, string accountTypes = "")
        {
            var dbUsers = GetExchangeOnlineAccounts(itemId,accountTypes);
            // Keeps only mailboxes that have at least one matching account. ToArray fixes that
            // set, so the loop below updates the same items that are returned.
            var results = mailboxes.Where(mailbox => dbUsers.Any(account => CompareMailboxAndAccount(account, mailbox))).ToArray();
            foreach (var mailbox in results)
            {
                // When several accounts match one mailbox, the first one supplies the copied
                // values.
                var user = dbUsers.First(account => CompareMailboxAndAccount(account, mailbox));
                mailbox.OrganizationLocationId = user.OrganizationLocationId;
                mailbox.AccountId = user.AccountId;
                mailbox.AccountType = user.AccountType;
            }
            return results;
        }
    }
}
