/*
 * Where an audit entry comes from, with explicit values 0 to 14 and FrontClient (0) the default.
 */
namespace TalleRex.EnterpriseServer.Base.Tasks
{
    public enum AuditLogSource
    {
        FrontClient = 0,
        FrontServerApi = 1,
        FrontServerVms = 2,
        FrontServerIps = 3,
        FrontServerUsers = 4,
        FrontServerMenu = 5,
        FrontServerRds = 6,
        FrontServerPeerRoles = 7,
        FrontServerServers = 8,
        WebDavClient = 9,
        WebDavServerApi = 10,
        WebDavServerAuth = 11,
        /// <summary>
        /// WebDavLegacy (12) is the last WebDav source; Desktop (13) and Browser (14) follow it.
        /// </summary>
        WebDavLegacy = 12,
        // The client sources AuthController names (desktop agent and browser).
        Desktop = 13,
        Browser = 14,
    }
}
