/*
 * Authenticates each request's username and password through UserController and keeps successful
 * lookups in the ASP.NET cache for 30 seconds. After setting the thread principal, either the user
 * or anonymous, it always runs the peer-role check in PeerRolesSecurityModule, which can throw.
 * Authorization runs services that carry no policy, or CommonPolicy, under the admin principal.
 * The _user field holds the last user this instance authenticated, and OnIsServerAdmin reads it.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Security.Principal;

using TalleRex.Core.Web;
using Microsoft.Web.Services3;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

namespace TalleRex.EnterpriseServer
{
    [DefaultSecurity("for EnterpriseServer")]
    public class Authentication : Core.Web.Security
    {
        /// <summary>
        /// Timeout for keeping user's data in cache.
        /// </summary>
        private const int CACHE_TIMEOUT = 30;//in seconds

        private readonly PeerRolesSecurityModule _peerRolesSecurity = new PeerRolesSecurityModule();

        private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        private UserInfo _user;

        #region Security realization

        public override IPrincipal SetAnonymousIdentity()
        {
            _user = null;
            return base.SetAnonymousIdentity();
        }

        /// <summary>
        /// Authenticate user by username and password.
        /// </summary>
        /// <remarks>
        /// Try to get user from cache. If it is not there, then try to login.
        /// </remarks>
        /// <param name="username">User name</param>
        /// <param name="password">User password</param>
        public override void OnAuthenticate(string username, string password)
        {
            // The key is a SHA-512 of username, a space and password, with a fixed prefix. The
            // same pair always hits the same entry, and a changed password produces a new key.
            string userCacheKey = "CachedEsUser_" + CryptoUtils.SHA512(username + " " + password);

            //try to get user from cache by cacheKey
            _user = (UserInfo)HttpContext.Current.Cache[userCacheKey];
            if (_user == null)
            {
                // The admin principal is needed for the lookup. It stays in place until the branch
                // below replaces it with either the user or anonymous.
                SecurityContext.SetThreadAdminPrincipal(); //to get access to UserController.GetUserByUsernamePassword

                //get user from database
                _user = UserController.GetUserByUsernamePassword(username, password, HttpContext.Current.Request.UserHostAddress);

                // Only successful logins are cached, so failed attempts reach the database every
                // time. The expiration is absolute, 30 seconds after the insert, because sliding
                // expiration is TimeSpan.Zero.
                if (_user != null)
                    //put user to cache
                    HttpContext.Current.Cache.Insert(userCacheKey, _user, null, DateTime.Now.AddSeconds(CACHE_TIMEOUT), NoSlidingExpiration);
            }

            if (_user == null)
                SetAnonymousIdentity();
            else
                SecurityContext.SetThreadPrincipal(_user);
            // This runs for anonymous callers too. It returns early for non-peer users and throws
            // PeerRoleException when a peer lacks access.
            _peerRolesSecurity.CheckPeerRoleAccess();
        }

        /// <summary>
        /// Authorize method call; calls to public services run under the admin principal.
        /// </summary>
        /// <param name="service">Type of object the method is called on</param>
        public override bool OnAuthorize(Type service)
        {
            // A public service runs as admin whichever user authenticated, so base.OnAuthorize
            // sees the admin principal.
            if (OnIsPublic(service))
                SecurityContext.SetThreadAdminPrincipal();

            return base.OnAuthorize(service);
        }

        public override bool OnIsPublic(Type service)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // PolicyAttribute is checked first. SecurityPolicyAttribute is used only when the
            // first gives no name.
            string policyName = ( GetAttribute<PolicyAttribute>(service) as PolicyAttribute)?.PolicyName;
            if (policyName == null)
                policyName = (GetAttribute<SecurityPolicyAttribute>(service) as SecurityPolicyAttribute)?.Name;
#pragma warning restore CS0618 // Type or member is obsolete

            // A service with neither attribute counts as public. The services here carry
            // ServerPolicy, so they are not.
            return policyName == null || policyName == "CommonPolicy";
        }

        /// <summary>
        /// Without an authenticated user this is false.
        /// </summary>
        public override bool OnIsServerAdmin => _user?.HasEnforcedPolicy ?? false;

        #endregion
    }
}
