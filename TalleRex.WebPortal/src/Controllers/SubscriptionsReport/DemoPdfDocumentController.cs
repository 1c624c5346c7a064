/*
 * Returns the demo PDF as an application/pdf response to callers who pass the two-factor check.
 * All other callers are redirected to the default theme logo image.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.SubscriptionsReport
{
    public class DemoPdfDocumentController : ApiController
    {
        public HttpResponseMessage Get()
        {
            var twoFactorAuthManager = new TwoFactorAuthManager();
            if (twoFactorAuthManager.IsAuthenticated())
            {
                var service = new esMicrosoftOnlineServices();
                TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(service);
                var response = new HttpResponseMessage(HttpStatusCode.OK);
                // The whole document is held in memory as a byte array and sent as the response
                // body.
                var demoPdfDocumentBytes = service.GetDemoPdfDocument();
                response.Content = new ByteArrayContent(demoPdfDocumentBytes);
                string mimeType = "application/pdf";
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

                return response;
            }
            return GetDefaultResult();
        }

        private HttpResponseMessage GetDefaultResult()
        {
            // Callers who are not authenticated get a 302 Found whose Location points at the theme
            // logo, not an error status.
            var forgetEntity = Request.CreateResponse(HttpStatusCode.Found);
            forgetEntity.Headers.Location = new Uri(Url.Content("~/App_Themes/Default/images/logo.png"));
            return forgetEntity;
        }
    }
}
