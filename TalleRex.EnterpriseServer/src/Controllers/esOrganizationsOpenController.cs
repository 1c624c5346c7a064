/*
 * Exposes anonymous HTTP POST endpoints, routed as controller/action, that pass a public link and
 * the caller's IP address to injected server and system controllers and return their results. The
 * O365 settings endpoint is the exception: it looks up settings by item id and copies a single
 * field into a new object. The constructor stores the three dependencies, and every action only
 * reads them.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using Encoding = System.Text.Encoding;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Endpoints to organizations data for the service
    /// </summary>
    [AllowAnonymous]
    [Route("[controller]/[action]")]
    public class esOrganizationsOpenController : ControllerBase
    {
        private readonly IOrganizationController _organizationController;
        private readonly IServerController _serverController;
        private readonly ISystemController _systemController;

        /// <summary>
        /// ASP.NET Core resolves these arguments from its service container each time it creates
        /// the controller for a request.
        /// </summary>
        public esOrganizationsOpenController(IOrganizationController organizationController, IServerController serverController, ISystemController systemController)
        {
            _organizationController = organizationController;
            _serverController = serverController;
            _systemController = systemController;
        }

        /// <summary>
        /// Get the organization O365 settings associated with the specified organization identifier.
        /// </summary>
        /// <param name="itemId">The identifier of the organization whose O365 settings will be returned.</param>
        /// <returns>An OrganizationO365Settings object that holds only the GuestUsersRedirectPage of the organization.</returns>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public OrganizationO365Settings GetOrganizationO365Settings(int itemId)
        {
            // The lookup may yield null, which the null-conditional access on the next line
            // handles.
            var result =  _organizationController.GetOrganizationO365Settings(itemId);
            // The response is a fresh object holding only GuestUsersRedirectPage, so no other
            // stored setting leaves this endpoint; when the lookup gives null, the caller still
            // gets an object whose GuestUsersRedirectPage is null.
            return new OrganizationO365Settings(){GuestUsersRedirectPage = result?.GuestUsersRedirectPage};
        }

        /// <summary>
        /// Press domain access link
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public string PressDomainAccessLink(string publicLink, string ipAddress)
        {
            // The server controller's string is returned as is, and the link and IP address reach
            // it unchanged.
            return _serverController.PressDomainAccessLink(publicLink, ipAddress);
        }

        /// <summary>
        /// Press passwords list access token link
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public async Task<byte[]> PressPasswordsListAccessTokenLink(string publicLink, string ipAddress)
        {
            // The byte array from the system controller is awaited and returned without any
            // change.
            var result = await _systemController.PressPasswordsListAccessTokenLink(publicLink, ipAddress);
            
            return result;
        }

        /// <summary>
        /// Get passwords list
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public async Task<PasswordsListViewModel> GetPasswordsList(string publicLink, string ipAddress, string microsoftAuthSessionId = null)
        {
            // microsoftAuthSessionId is null when the caller omits it, and it is forwarded either
            // way.
            var result = await _systemController.GetPasswordsList(publicLink, ipAddress, microsoftAuthSessionId);
            
            return result;
        }

        /// <summary>
        /// Is passwords list requires authorization
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public bool IsPasswordsListRequiresAuthorization(string publicLink, string ipAddress)
        {
            // This takes the same link and IP address pair as GetPasswordsList and returns the
            // system controller's answer directly.
            return _systemController.IsPasswordsListRequiresAuthorization(publicLink, ipAddress);
        }
        
        /// <summary>
        /// Press show password button access token link
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public async Task<string> PressShowPasswordButtonAccessTokenLink(string publicLink, int passwordAccessTokenId, string ipAddress, string microsoftAuthSessionId = null)
        {
            // passwordAccessTokenId travels with the link and IP address, and the optional session
            // id is forwarded as in GetPasswordsList.
            return await _systemController.PressShowPasswordButtonAccessTokenLink(publicLink, passwordAccessTokenId, ipAddress, microsoftAuthSessionId);
        }
    }
}
