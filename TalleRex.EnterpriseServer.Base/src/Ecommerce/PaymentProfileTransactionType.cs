namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Explicit values; this numbering is not the same as EsTransactionType.
    /// </summary>
    public enum PaymentProfileTransactionType
    {
        Credit = 0,
        Payment = 1,
        OfflinePayment = 2,
        AdjustmentDebit = 3,
        AdjustmentCredit = 4,
        // A credit-account charge for a transaction (TalleRex named it Manual).
        NotSet = 5
    }
}
