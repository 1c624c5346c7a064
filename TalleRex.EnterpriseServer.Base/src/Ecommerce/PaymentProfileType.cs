namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Explicit values keep stored profile types stable.
    /// </summary>
    public enum PaymentProfileType
    {
        BankAccount = 0,
        CreditCard = 1,
        CreditAccount = 2,
        ACHBankAccount = 3,
        ConnectWise = 4,
        VISACheckout = 5,
        // Read by EcommerceDataProvider (subscriptions billed by a manual invoice ahead of the period).
        ManualInvoice = 6,
        // Read by EcommerceController (ProfileType.Service).
        Service = 7
    }
}
