namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// The value EcommerceDataProvider.ProcessNotPaidInvoices writes to an invoice it records a payment for; the old
    /// layer's same method writes EcInvoices.Status = 0 there.
    /// </summary>
    public enum EnumEcInvoiceType
    {
        NotPaid = 0
    }
}
