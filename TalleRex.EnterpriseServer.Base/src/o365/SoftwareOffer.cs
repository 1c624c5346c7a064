namespace TalleRex.EnterpriseServer.Base.o365
{
    /// <summary>
    /// A row of a software price list import (read by SoftwareOfferCsvMap: the columns by these names, ErpPrice from
    /// "ERP"); EsMapper.ToO365Offer turns it into a software O365Offer with one price.
    /// </summary>
    public class SoftwareOffer
    {
        public string OfferId { get; set; }
        public string ProductId { get; set; }
        public string ProductTitle { get; set; }
        public string Currency { get; set; }
        public double UnitPrice { get; set; }
        public double ErpPrice { get; set; }
        // The price list's tags column; ImportSoftwareOffers keeps the subscription and perpetual rows.
        public string Tags { get; set; }
    }
}
