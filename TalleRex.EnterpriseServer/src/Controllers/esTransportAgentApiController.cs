/*
 * Serves the transport agent's address list over HTTP without authentication and hands all the
 * work to the injected ITransportAgentApiController.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.TransportAgentApi;

namespace TalleRex.EnterpriseServer.Controllers
{
    [AllowAnonymous]
    [Route("[controller]/[action]")]
    public class esTransportAgentApiController : ControllerBase
    {
        // Fields
        private readonly ITransportAgentApiController _transportAgentApiController;

        // Constructors
        public esTransportAgentApiController(ITransportAgentApiController transportAgentApiController)
        {
            _transportAgentApiController = transportAgentApiController;
        }

        // Methods
        [HttpPost]
        [AnonymousAccess]
        public string[] GetSbrAddresses()
        {
            // The current HttpContext is passed through so that the delegate can read the request
            // itself.
            return _transportAgentApiController.GetSbrAddresses(ControllerContext.HttpContext);
        }

        /// <summary>
        /// The GET overload returns the same result as the POST action. Its unused parameter gives
        /// it a signature distinct from the parameterless overload.
        /// </summary>
        [HttpGet]
        [AnonymousAccess]
        public string[] GetSbrAddresses(string get)
        {
            return GetSbrAddresses();
        }
    }
}
