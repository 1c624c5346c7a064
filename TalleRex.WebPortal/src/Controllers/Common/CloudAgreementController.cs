/*
 * Serves the cloud agreement form as HTML and records acceptance of it. Both calls go through an
 * esMicrosoftOnlineServicesOpen object configured without auth data. The bytes it returns are
 * decoded as UTF-8 and sent as text/html.
 */
using TalleRex.EnterpriseServer;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using System.Text;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.Common
{
    public class CloudAgreementController : ApiController {
        public HttpResponseMessage Get(string id) {
            var retVal = new HttpResponseMessage(HttpStatusCode.OK);
            var proxy = new esMicrosoftOnlineServicesOpen();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(proxy);
            var result = proxy.GetMSCloudAgreementForm(id);
            retVal.Content = new StringContent(Encoding.UTF8.GetString(result));
            retVal.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return retVal;
        }

        public HttpResponseMessage Post(string id, CloudAgreementAcceptance acceptance) {
            var retVal = new HttpResponseMessage(HttpStatusCode.OK);
            // Ip and Id are overwritten from the request and the route, replacing any values sent
            // in the body. A request without a body leaves acceptance null, and this line then
            // throws.
            acceptance.Ip = HttpContext.Current.Request.UserHostAddress;
            acceptance.Id = id;
            var proxy = new esMicrosoftOnlineServicesOpen();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(proxy);
            var result = proxy.AcceptCloudAgreement(acceptance);
            retVal.Content = new StringContent(Encoding.UTF8.GetString(result));
            retVal.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return retVal;
        }
    }
}
