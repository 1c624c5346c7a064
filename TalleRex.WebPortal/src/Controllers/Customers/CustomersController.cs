/*
 * Two endpoints for customer sign-up. Create redirects to the self-registration public page using
 * an absolute URL. Approve passes a key to InviteUser and replies with fixed text.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Customers
{
    public class CustomersController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Create()
        {
            string absoluteURL = null;
            try
            {
                var uri = Request.RequestUri;
                absoluteURL = $"{uri.Scheme}://{uri.Authority}{PortalUtils.NavigateURL("PublicPage", "PublicPage", "self_create_user")}".Replace("~", "");
                return Redirect(absoluteURL);
            }
            catch (Exception)
            {
                // The rethrown message is the URL built so far, or null if the failure happened
                // before it was assigned.
                throw new Exception(absoluteURL);
            }
        }

        [HttpGet]
        public IHttpActionResult Approve(string key)
        {
            var proxy = new esUsersOpen();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(proxy);
            // There is no catch here, so an exception from InviteUser propagates; on success the
            // reply is always "User approved".
            proxy.InviteUser(key);
            return Content(HttpStatusCode.OK, "User approved");
        }
    }
}
