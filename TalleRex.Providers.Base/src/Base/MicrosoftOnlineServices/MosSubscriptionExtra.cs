namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// A partner subscription with the details the license views add to it: the SKU it sells,
    /// the quantity first ordered, its term and whether it is a trial.
    /// </summary>
    public class MosSubscriptionExtra : TalleRex.Providers.MicrosoftOnlineServices.MosSubscription
    {
        public string SkuId { get; set; }

        public string OfferId { get; set; }

        public int QuantityOrigin { get; set; }

        public string TermDuration { get; set; }

        public bool IsTrial { get; set; }

        // Office365LicensesController copies it onto the licence statistics item.
        public System.DateTime? CancellationAllowedUntilDate { get; set; }
    }
}
