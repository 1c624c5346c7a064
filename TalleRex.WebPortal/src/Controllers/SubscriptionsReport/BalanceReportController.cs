/*
 * Fetches the balance report from the enterprise server ecommerce service and returns it in an
 * anonymous object whose only property is Items.
 */
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.SubscriptionsReport
{
	/// <summary>
	/// Balance Report controller
	/// </summary>
	public class BalanceReportController : ApiController
    {
        /// <summary>
        /// Get()
        /// </summary>
        /// <returns></returns>
        public object Get()
        {
            //Working with components Starting........
            var service = new esEcommerce();
            // The proxy is configured first so that the report call that follows can reach the
            // enterprise server.
            PortalUtils.ConfigureEnterpriseServerProxy(service);

            var items = service.GetBalanceReport();

            return new { Items = items };

        }
    }
}
