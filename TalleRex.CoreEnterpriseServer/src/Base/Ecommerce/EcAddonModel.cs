/*
 * Inputs for adding an addon: plan id, price id, quantity, an existing package addon id, domains
 * to register or transfer, and an optional overridden price. A saved form ties that input to
 * package, addon and subscription ids.
 */
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class EcAddonInfo
    {
        public int PlanId { get; set; }
        public int Qty { get; set; }
        public int ExistingPackageAddonId { get; set; }
        public EcAddonDomainInfo[] Domains { get; set; }
        public int PriceId { get; set; }
        public ProductOverriddenPrice OverridenPrice { get; set; }
    }

    public class EcSavedSubscriptionInfo
    {
        public int PackageId { get; set; }
        public int PackageAddonId { get; set; }
        public int SubscriptionId { get; set; }
        public EcAddonInfo AddonInfo { get; set; }
    }

    public class EcAddonDomainInfo
    {
        public string Name { get; set; }
        public string AuthCode { get; set; }
        public bool IsTransfer { get; set; }
        public bool IsPrivate { get; set; }
    }
}
