/*
 * Carries the request data for an add-on: plan, quantity, price row with an optional overridden
 * price, domains and billing dates. A saved-subscription record ties package, package add-on and
 * subscription ids to that request.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcAddonInfo
    {
        public int PlanId { get; set; }
        public int Qty { get; set; }
        public int ExistingPackageAddonId { get; set; }
        public EcAddonDomainInfo[] Domains { get; set; }
        public int PriceId { get; set; }
        public ProductOverriddenPrice OverridenPrice { get; set; }
        public DateTime? MinBillingAt { get; set; }
        // Read by EcommerceController (an existing add-on whose next billing date has passed is refused).
        public DateTime? NextBillingDate { get; set; }
    }

    public class EcSavedSubscriptionInfo
    {
        public int PackageId { get; set; }
        public int PackageAddonId { get; set; }
        public int SubscriptionId { get; set; }
        public EcAddonInfo AddonInfo { get; set; }
    }

    /// <summary>
    /// One domain in the request, with its auth code and the transfer and private flags.
    /// </summary>
    public class EcAddonDomainInfo
    {
        public string Name { get; set; }
        public string AuthCode { get; set; }
        public bool IsTransfer { get; set; }
        public bool IsPrivate { get; set; }
    }
}
