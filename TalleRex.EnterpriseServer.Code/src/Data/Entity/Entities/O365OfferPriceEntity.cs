using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365OfferPrice (the columns EsMapper copies to and from O365OfferPrice).
    /// </summary>
    public partial class O365OfferPriceEntity
    {
        [Key]
        public int ID { get; set; }
        public string OfferId { get; set; }
        public string Currency { get; set; }
        public double ListPrice { get; set; }
        public double ErpPrice { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
