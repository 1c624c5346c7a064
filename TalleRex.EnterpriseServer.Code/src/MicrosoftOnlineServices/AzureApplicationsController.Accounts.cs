using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// The risk level stored as a byte on AzureApplicationCatalog.RiskLevel and AzureApplicationTenantLink.ConsentRiskLevel:
    /// the numbers AzureApplicationsController.Search filters on (null or 0 unknown, 1 low ... 4 critical).
    /// </summary>
    public enum AzureApplicationRiskLevel : byte
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Critical = 4,
        Unknown = None
    }

    /// <summary>
    /// AzureApplicationTenantLink.ResourceType: 0 an application known from consent and sign-in data (an OAuth2 service
    /// principal), as .CatalogMerge stores it; 1 one seen in the tenant's own registrations.
    /// </summary>
    public enum ProbeResourceType : byte
    {
        OAuth2Sp = 0
    }

    public partial class AzureApplicationsController
    {
        /// <summary>
        /// The accounts whose Azure object id hashes to one of the given values, with the id and names read decrypted.
        /// </summary>
        private static List<AzureIdAccount> GetAccountsByAzureIds(EnterpriseServerContext db, byte[][] hashes)
        {
            return db.OpenCryptoKey(c => (
                from a in c.ExchangeAccounts
                join d in c.ExchangeAccountsDecrypted on a.AccountID equals d.AccountID
                where hashes.Contains(a.AzureObjectIdHash)
                select new AzureIdAccount(d.ItemID, d.AzureObjectId, d.DisplayName, d.UserPrincipalName)).ToList());
        }

        private sealed record AzureIdAccount(int ItemId, string AzureObjectId, string DisplayName, string UserPrincipalName);

        /// <summary>
        /// The customer's (organization's) name for the dashboard; an organization that no longer exists shows its id.
        /// </summary>
        private string ResolveCustomerName(int customerItemId)
        {
            return _organizationController.Value.GetOrganization(customerItemId)?.Name ?? customerItemId.ToString();
        }
    }
}
