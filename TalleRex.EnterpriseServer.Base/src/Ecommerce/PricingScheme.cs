namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// PerUnit is 0, the default scheme.
    /// </summary>
    public enum PricingScheme
    {
        PerUnit = 0,
        Volume = 1,
        Tiered = 2,
        Stairstep = 3,
        // Read by EcommerceDataProvider (a price with no quantity intervals).
        NoPricing = 4,
        // The one-time scheme TalleRex.Portal.Modules Subscriptions_Add shows as free at a zero price.
        OneTime = 5,
        // TalleRex.Portal.Modules Details' name for a single price with no quantity intervals, which EcommerceDataProvider reads as NoPricing.
        Flat = NoPricing,
        // The never-ending scheme TalleRex.Portal.Modules Subscriptions_Buy shows as free at a zero price.
        Forever = 6
    }
}
