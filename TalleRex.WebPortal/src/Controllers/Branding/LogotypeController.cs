/*
 * Serves the current user's branding logotype, stored as a data URI in the BrandingPolicy user
 * setting. Get decodes the setting into raw bytes and a content type. GetDefaultResult is used for
 * unauthenticated users and for an empty setting.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.Branding
{
    public class LogotypeController : ApiController
    {
        public HttpResponseMessage Get()
        {
            var auth = new TwoFactorAuthManager();

            if (auth.IsAuthenticated())
            {
                var userId = PortalUtils.GetCurrentUser().UserId;

                var esUsers = new esUsers();

                PortalUtils.ConfigureEnterpriseServerProxy(esUsers);

                HttpResponseMessage retVal = new HttpResponseMessage(HttpStatusCode.OK);

                // Example: "data:image/png;base64,AAAA" loses "base64," and becomes
                // "data:image/png;AAAA". Splitting on ';' gives the part "data:image/png", which
                // is stripped to "image/png", and the part "AAAA", which is decoded as Base64.
                var data = esUsers.GetUserSettings(userId, "BrandingPolicy")["LogotypeImageData"];

                if (!String.IsNullOrEmpty(data))
                {
                    data = data.Replace("base64,", "");
                    string[] partsContent = data.Split(';');
                    byte[] book = Convert.FromBase64String(partsContent[1]);

                    retVal.Content = new ByteArrayContent(book);
                    var contentType = partsContent[0];
                    contentType = contentType.Replace("data:", "");
                    retVal.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType ?? "");

                    return retVal;
                }
            }
            return GetDefaultResult();

        }

        private HttpResponseMessage GetDefaultResult()
        {
            // Sends a 302 Found whose Location is the absolute URL of the default theme logo, so
            // the browser loads that image instead.
            var response = Request.CreateResponse(HttpStatusCode.Found);
            response.Headers.Location = new Uri(Url.Content("~/App_Themes/Default/images/logo.png"));
            return response;
        }
    }
}
