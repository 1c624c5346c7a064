namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    /// <summary>
    /// Pairs an offer identifier with a parent offer identifier.
    /// </summary>
    public class Office365OfferReference
    {
        public string OfferId { get; set; }

        public string ParentOfferId { get; set; }

        // Office365LicensesController's name for the referenced offer (GetOfferReferences selects by ParentOfferId).
        public string BaseOfferId => OfferId;
    }
}
