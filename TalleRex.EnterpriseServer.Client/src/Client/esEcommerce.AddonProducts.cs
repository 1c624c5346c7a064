using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce
    {
        /// <summary>
        /// The two-argument form TalleRex.Portal.Modules Subscriptions_Buy calls: every add-on of the plan, whatever its
        /// market-place visibility (TalleRex.EnterpriseServer's esEcommerce/GetAddonProducts filters only on a non-null value).
        /// </summary>
        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return GetAddonProducts(planId, includeDomains, null);
        }
    }
}
