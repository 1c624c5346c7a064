namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Payment profile types.
    /// </summary>
    public enum PaymentProfileType
    {
        /// <summary>
        /// Bank account payment profile type.
        /// </summary>
        BankAccount = 0,

        /// <summary>
        /// Credit card payment profile type.
        /// </summary>
        CreditCard = 1,

        /// <summary>
        /// Credit account payment profile type.
        /// </summary>
        CreditAccount = 2
    }
}
