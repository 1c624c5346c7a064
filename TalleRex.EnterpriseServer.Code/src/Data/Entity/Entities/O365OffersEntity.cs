using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365Offers (the columns EsMapper copies to and from O365Offer).
    /// </summary>
    public partial class O365OffersEntity
    {
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public string OfferUrl { get; set; }
        public int LicenseAgreementType { get; set; }
        public bool IsAddon { get; set; }
        public string UnitType { get; set; }
        public bool IsNotAvailableForPurchase { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
