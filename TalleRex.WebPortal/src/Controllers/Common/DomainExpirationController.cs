/*
 * Handles a GET for a domain access token link identified by a Guid. It passes the id to
 * PressDomainAccessTokenLink through an object configured without auth data. The bytes returned
 * are decoded as UTF-8 and sent back as text/html.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using System.Text;
using System.Web;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.Common
{
    public class DomainExpirationController : ApiController
    {
        [HttpGet]
        public HttpResponseMessage Get(Guid id)
        {
            var retVal = new HttpResponseMessage(HttpStatusCode.OK);
            var proxy = new esMicrosoftOnlineServicesOpen();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(proxy);
            var result = proxy.PressDomainAccessTokenLink(id);
            retVal.Content = new StringContent(Encoding.UTF8.GetString(result));
            retVal.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
            return retVal;
        }
    }
}
