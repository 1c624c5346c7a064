using System.DirectoryServices.AccountManagement;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// Directory look-ups against one domain controller, signed in with the server's AD account
    /// settings; ADController holds one per configured controller and fails over between them.
    /// </summary>
    public class ActiveDirectoryUtils
    {
        private readonly RemoteServerSettings _serverSettings;
        private readonly string _domainController;

        public ActiveDirectoryUtils(RemoteServerSettings serverSettings, string domainController)
        {
            _serverSettings = serverSettings;
            _domainController = domainController;
        }

        /// <summary>
        /// Finds the user by principal name under orgDistinguishedName, or in the whole domain
        /// when none is given; null when no user matches.
        /// </summary>
        public UserPrincipal GetUser(string userPrincipalName, string orgDistinguishedName = null)
        {
            var server = string.IsNullOrEmpty(_domainController) ? _serverSettings.ADRootDomain : _domainController;
            var options = _serverSettings.ADSslEnabled
                ? ContextOptions.Negotiate | ContextOptions.SecureSocketLayer
                : ContextOptions.Negotiate;

            // The context stays open: the returned principal reads and saves through it.
            var context = string.IsNullOrEmpty(_serverSettings.ADUsername)
                ? new PrincipalContext(ContextType.Domain, server, orgDistinguishedName, options)
                : new PrincipalContext(ContextType.Domain, server, orgDistinguishedName, options,
                    _serverSettings.ADUsername, _serverSettings.ADPassword);

            return UserPrincipal.FindByIdentity(context, IdentityType.UserPrincipalName, userPrincipalName);
        }
    }
}
