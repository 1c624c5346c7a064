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
        Stairstep = 3
    }
}
