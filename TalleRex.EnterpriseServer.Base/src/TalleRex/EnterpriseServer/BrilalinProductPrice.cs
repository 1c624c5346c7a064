using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// One billing option of an BrilalinProduct. Its id, interval, interval_unit and price_in_cents feed
    /// the Product properties with matching names.
    /// </summary>
    public class BrilalinProductPrice
    {
        public int id { get; set; }
        public int interval { get; set; }
        public IntervalUnit interval_unit { get; set; }
        public int price_in_cents { get; set; }

        /// <summary>
        /// Appended to the product name in brackets by BrilalinProduct.GetBase.
        /// </summary>
        public string IntervalName { get; set; }
    }
}
