using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce
    {
        /// <summary>
        /// The two-argument form 041 Subscriptions_Buy calls: every add-on of the plan, whatever its
        /// market-place visibility (023's esEcommerce/GetAddonProducts filters only on a non-null value).
        /// </summary>
        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return GetAddonProducts(planId, includeDomains, null);
        }
    }
}
