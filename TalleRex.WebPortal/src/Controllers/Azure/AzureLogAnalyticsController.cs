/*
 * Returns Azure activity alerts for an item, resource group and workspace as a JSON array, but
 * only to users whose role is Administrator.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using System;
using System.Linq;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure
{
    [Authorize]
    public class AzureLogAnalyticsController : ApiController
    {
        [HttpGet]
        public IHttpActionResult QueryAzureActivityAlerts(int itemId, string resourceGroup, string workspace)
        {
            try
            {
                // The role check throws inside the try, so a non-administrator gets the same JSON
                // Error object as a failed query rather than an HTTP error status.
                if (PortalUtils.GetCurrentUser().Role != UserRole.Administrator)
                {
                    throw new Exception("Serveradmin required"); // @Localize Do not localize
                }
                var es = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(es);
                return JsonResultData<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureActivityItem[]>.Build(es.QueryAzureActivityAlerts(itemId, resourceGroup, workspace).ToList().ToArray(), Request);
            }
            catch (Exception e)
            {
                return JsonResultData<object>.Build(new { Error = e.Message }, Request);
            }
        }
    }
}
