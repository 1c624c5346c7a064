/*
 * Holds the data for checking add-on plans against linked offers and price rows. A reconciliation
 * gathers, per plan, the stored cost, the expected interval and costs, the enabled price,
 * subscription and package counts, the linked offers, the price rows, and issue and note texts.
 * The smaller types carry single offer links, flat offer rows, and price changes, states, usages
 * and updates.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcMosAddonReconciliation
    {
        public int PlanId { get; set; }
        public string PlanName { get; set; }
        public bool HasEcommerceProduct { get; set; }
        public decimal? StoredCost { get; set; }
        public string ExpectedInterval { get; set; }
        public decimal? ExpectedCspCost { get; set; }
        public decimal? ExpectedMsrp { get; set; }
        public string EnabledInterval { get; set; }
        public decimal? EnabledPrice { get; set; }
        public int ActiveSubscriptions { get; set; }
        public int ProvisionedPackages { get; set; }
        /// <summary>
        /// All four lists start empty, so callers can add to them without null checks; a setter can
        /// still replace them.
        /// </summary>
        public List<EcMosOfferLink> Offers { get; set; } = new List<EcMosOfferLink>();
        public List<EcPriceRowUsage> PriceRows { get; set; } = new List<EcPriceRowUsage>();
        public List<string> Issues { get; set; } = new List<string>();
        public List<string> Notes { get; set; } = new List<string>();
    }

    /// <summary>
    /// One offer linked to a plan through a quota, with seat count, term, billing plan, costs and
    /// expected interval.
    /// </summary>
    public class EcMosOfferLink
    {
        public string OfferId { get; set; }
        public string OfferName { get; set; }
        public bool OfferIsAddon { get; set; }
        public string TermDuration { get; set; }
        public string BillingPlan { get; set; }
        public int Seats { get; set; }
        public int QuotaId { get; set; }
        public string QuotaName { get; set; }
        public decimal? CspCost { get; set; }
        public decimal? Msrp { get; set; }
        public string ExpectedInterval { get; set; }
    }

    /// <summary>
    /// Flat form that carries the plan, quota and offer in one record, with list, ERP and stored
    /// prices.
    /// </summary>
    public class EcMosOfferLinkRow
    {
        public int PlanId { get; set; }
        public string PlanName { get; set; }
        public int QuotaId { get; set; }
        public string QuotaName { get; set; }
        public int Seats { get; set; }
        public string OfferId { get; set; }
        public string OfferName { get; set; }
        public bool OfferIsAddon { get; set; }
        public decimal? ListPrice { get; set; }
        public decimal? ErpPrice { get; set; }
        public decimal? StoredCost { get; set; }
        public int ProvisionedPackages { get; set; }
    }

    /// <summary>
    /// Old and new price of one price row.
    /// </summary>
    public class EcPriceChange
    {
        public int PriceId { get; set; }
        public decimal OldPrice { get; set; }
        public decimal NewPrice { get; set; }
    }

    /// <summary>
    /// A price row's name and price with its disabled flag before and after a change.
    /// </summary>
    public class EcPriceRowChange
    {
        public int PriceId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public bool WasDisabled { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class EcPriceRowState
    {
        public int PriceId { get; set; }
        public bool Disabled { get; set; }
    }

    /// <summary>
    /// A price row together with the number of active subscriptions on it.
    /// </summary>
    public class EcPriceRowUsage
    {
        public int PriceId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public bool Disabled { get; set; }
        public int ActiveSubscriptions { get; set; }
    }

    /// <summary>
    /// New price to set on one price row.
    /// </summary>
    public class EcPriceUpdate
    {
        public int PriceId { get; set; }
        public decimal Price { get; set; }
    }
}
