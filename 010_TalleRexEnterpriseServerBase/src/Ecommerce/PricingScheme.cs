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
        // Read by EcommerceDataProvider (a price with no quantity intervals); no number in 010/042/038/018: next free one.
        NoPricing = 4
    }
}
