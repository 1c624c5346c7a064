using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Models;
using TalleRex.Base.Access;
using TalleRex.Base.Core.Web;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The fixed ServerInfo route prefix replaces the controller name, so paths read
    /// ServerInfo/Echo and so on.
    /// </summary>
    [Authorize]
    [Route("ServerInfo/[action]")]
    public class esServerInfoController : ControllerBase
    {
        /// <summary>
        /// Held from injection but read by no action shown here.
        /// </summary>
        private readonly AppSettings _serverSettings;

        public esServerInfoController(AppSettings settings)
        {
            _serverSettings = settings;
        }

        /// <summary>
        /// Gets the connection info of the server being used
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AdministratorLogin, PeerRoles.RoleAccessType.Read)]
        public async Task<ServerConnectionInfoInstance> GetServerInfo()
        {
            // The local connection info is built on a thread-pool thread so the action can stay
            // async.
            var connectionInfoInstance = await Task.Run(() =>
            {
                // The base address comes from the incoming request, so it reflects the scheme and
                // host the client used, which may differ behind a proxy.
                var connectionInfoInstance = ServerConnectionInfos.LocalServerCore($"{Request.Scheme}://{Request.Host}");
                return connectionInfoInstance;
            });
            return connectionInfoInstance;
        }

        /// <summary>
        /// Echoes the message given.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Reflects the caller's own input; no data is read")]
        public Task<string> Echo(string message)
        {
            return Task.FromResult(message);
        }

        /// <summary>
        /// Echoes bytes sent. Serialized in Base64 in Json style.
        /// This method just returns the bytes that the client sent back.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Reflects the caller's own input; no data is read")]
        public Task<byte[]> EchoBytes(byte[] message)
        {
            // A byte array is serialized as a Base64 string in the JSON response, so the client
            // receives the same bytes back in encoded form.
            return Task.FromResult(message);
        }

        /// <summary>
        /// Echoes the message given.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Reflects the caller's own input; no data is read")]
        public Task<string> SecureEcho(string message)
        {
            // Same behaviour as Echo.
            return Task.FromResult(message);
        }

        /// <summary>
        /// Health endpoint; returns no health data.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public Task<ServerHealth> GetHealth()
        {
            // Always returns the default ServerHealth value, null if it is a class, so callers
            // learn only that the server answered.
            return Task.FromResult(default(ServerHealth));
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public Task ResetEncryptionKey()
        {
            // Anonymous and without effect; the route is kept so existing clients calling it get a
            // success.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public Task ResetServerConnectionInfos(bool force = false)
        {
            // The force flag is accepted but ignored.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing. Only makes sure that the connection is still open.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public Task Touch()
        {
            // A successful empty response is itself the signal that the connection is alive.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [AnonymousAccess]
        public Task KeepAlive(TimeSpan keepAlive)
        {
            // The requested keep-alive duration is not used.
            return Task.CompletedTask;
        }
    }
}
