/*
 * Serves Azure consumption data for an item in two forms. Get streams a spreadsheet built by the
 * enterprise server, and GetConsumptionReport returns the month's report items as JSON. Both
 * refuse the admin view to non-administrators. Get answers a refusal or a missing two-factor login
 * with a redirect to the theme logo, while GetConsumptionReport turns a refusal into a JSON Error.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using Microsoft.ReportingServices.Diagnostics.Utilities;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using TalleRex.WebPortal.Models;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.WebPortal.Controllers.AzureDashboards {
    [Authorize]
    public class ConsumptionReportController : ApiController {
        public HttpResponseMessage Get(int itemId, int packageId, int year, int month, bool isAdmin, string sufix) {
            var authManager = new Code.NetIdentity.TwoFactor.TwoFactorAuthManager();
            if(!authManager.IsAuthenticated())
                return GetDefaultResult();
            var ui = PortalUtils.GetCurrentUser();
            // Only isAdmin=true is gated by role; any authenticated user may fetch the non-admin
            // report.
            if(ui.Role != UserRole.Administrator && isAdmin)
                return GetDefaultResult();
            
            var service = new esMicrosoftOnlineServices();
            PortalUtils.ConfigureEnterpriseServerProxy(service);
            //* Create a new message to return.
            var result = new HttpResponseMessage(HttpStatusCode.OK);

            //* Return report body from service method
            var data = service.GenerateConsumptionReportData(itemId, packageId, year, month, isAdmin);
            // The service's bytes are sent unchanged, labeled below with the OpenXML spreadsheet
            // content type.
            result.Content = new ByteArrayContent(data);

            //* Set mime type
            var mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            result.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

            return result;
        }

        private HttpResponseMessage GetDefaultResult() {
            // A 302 Found pointing at the logo image means a refused browser request shows the
            // logo instead of report data.
            var response = this.Request.CreateResponse(HttpStatusCode.Found);
            var url = Url.Content("~/App_Themes/Default/images/logo.png");
            response.Headers.Location = new Uri(url);
            return response;
        }

        [HttpGet]
        public IHttpActionResult GetConsumptionReport(int itemId, string month, bool isAdmin) {
            try {
                var authManager = new Code.NetIdentity.TwoFactor.TwoFactorAuthManager();

                if(authManager.IsAuthenticated()) {
                    var ui = PortalUtils.GetCurrentUser();
                    if(ui.Role != UserRole.Administrator && isAdmin)
                        throw new AccessDeniedException(ui.UserName);
                }
                // An empty month means the current month. Otherwise GetWorkDate parses the value,
                // and only its Year and Month reach the service.
                var monthDate = string.IsNullOrEmpty(month) ? DateTime.Today : PortalUtils.GetWorkDate(month);
                
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                var reportData = service.GetAzureConsumedReport(monthDate.Year, monthDate.Month, itemId);
                var data = reportData.ReportItems.Select(r =>
                {
                    // Price is overwritten on each returned item. With FirstPrice 10 and
                    // FirstPriceWithMargin 12, the admin view shows 10 and any other view shows
                    // 12.
                    r.Price = (isAdmin ? r.FirstPrice : r.FirstPriceWithMargin);
                    return r;
                }).ToArray();

                return JsonResultData<object>.Build(new { Data = data }, Request);
            } catch(Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }
    }
}
