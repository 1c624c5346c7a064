namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    /// <summary>
    /// The filter of the Microsoft 365 offers list, as its form posts it: the check boxes are "on" or "true" when set.
    /// </summary>
    public class O365OffersFilter
    {
        public string Query { get; set; }

        public string ResourceGroup { get; set; }

        public string NewCommerce { get; set; }

        public string NotAvailable { get; set; }

        public string OnlyInUse { get; set; }
    }
}
