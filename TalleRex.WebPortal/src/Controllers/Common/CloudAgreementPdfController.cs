/*
 * Returns the cloud agreement PDF for an id as application/pdf bytes, fetched through an object
 * configured without auth data.
 */
using System.Net;
using System.Net.Http;

using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.Common
{
    public class CloudAgreementPdfController : ApiController {
        public HttpResponseMessage Get(string id) {
            var proxy = new esMicrosoftOnlineServicesOpen();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(proxy);
            var retVal = new HttpResponseMessage(HttpStatusCode.OK);
            var book = proxy.GetCloudAgreementPdf(id);
            // The bytes are passed through unchanged; a null result makes ByteArrayContent throw
            // ArgumentNullException.
            retVal.Content = new ByteArrayContent(book);
            var contentType = "application/pdf";
            retVal.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType ?? "");

            return retVal;
        }
    }
}
