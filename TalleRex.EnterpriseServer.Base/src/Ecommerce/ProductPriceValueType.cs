namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Price is 0, the default.
    /// </summary>
    public enum ProductPriceValueType
    {
        Price = 0,
        SetupFee = 1,
        // The overridden total price TalleRex.Portal.Modules Subscriptions_Edit sets.
        TotalPrice = 2
    }
}
