/*
 * Exposes two authorized Web API actions that forward Azure alert template requests to the
 * enterprise server and return the reply as JSON. Each action builds a fresh
 * esMicrosoftOnlineServices proxy and configures it through PortalUtils before calling it. Any
 * exception is caught and returned as a JSON object holding only its message.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using System;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure
{
    [Authorize]
    public class AzureAlertsController : ApiController
    {
        [HttpPost]
        public IHttpActionResult GetAlertTemplates(int itemId)
        {
            try
            {
                var es = new esMicrosoftOnlineServices();
                // The proxy must be configured here, before any enterprise server call is made on
                // it.
                PortalUtils.ConfigureEnterpriseServerProxy(es);
                return JsonResultData<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[]>.Build(es.GetAzureAlertTemplates(itemId), Request);
            }
            catch (Exception e)
            {
                // Errors go through the same JSON builder, so callers tell failure from success by
                // the Error property.
                return JsonResultData<object>.Build(new { Error = e.Message }, Request);
            }
        }

        [HttpGet]
        public IHttpActionResult CheckAlertPublish(int itemId, int templateId, int userId)
        {
            try
            {
                var es = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(es);
                // The argument order differs from this action's own: userId comes first, then
                // itemId and templateId, and the flag is always true.
                return JsonResultData<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.PublishingResult>.Build(es.CheckPublishingOfAzureAlertTemplate(userId, itemId, templateId, true), Request);
            }
            catch (Exception e)
            {
                return JsonResultData<object>.Build(new { Error = e.Message }, Request);
            }

        }
    }
}
