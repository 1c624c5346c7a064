/*
 * Exposes one HTTP endpoint that reports the type of a public link. The endpoint passes the link
 * text and a caller-supplied IP address straight to the injected IPublicLinksController and
 * returns its response unchanged.
 */
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller unless it opts out, as GetPublicLinkType does
    /// with AllowAnonymous.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esPublicLinksController : ControllerBase
    {
        private readonly IPublicLinksController _publicLinksController;

        /// <summary>
        /// Constructs an esPublicLinksController.
        /// </summary>
        public esPublicLinksController(IPublicLinksController publicLinksController)
        {
            _publicLinksController = publicLinksController;
        }

        /// <summary>
        /// Determines the type of a public link.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public PublicLinkTypeResponse GetPublicLinkType(string link, string ipAddress)
        {
            // The ipAddress value comes from the request body, not from the connection.
            return _publicLinksController.GetPublicLinkType(link, ipAddress);
        }
    }
}
