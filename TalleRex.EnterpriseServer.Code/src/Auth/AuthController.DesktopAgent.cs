using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.Utilities;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    /// <summary>
    /// The desktop agent's sign-in (its api/v2/authentication routes): the device's API key, a
    /// provisioning (userless) login or an organization user's login buys an access token issued,
    /// as the agent refresh tokens are, for the owner of the organization's package; its claims
    /// name the device, its organization and type and, for a user, the user's login.
    /// </summary>
    public partial class AuthController
    {
        public const string AgentDeviceGuidClaim = "agentDeviceGuid";
        public const string AgentOrgItemIdClaim = "agentOrgItemId";
        public const string AgentDeviceTypeClaim = "agentDeviceType";
        public const string AgentLoginClaim = "agentLogin";

        private static readonly TimeSpan DeviceAuthSessionLifetime = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Null when the credentials do not check out or the package owner cannot sign in.
        /// </summary>
        public JwtCynedexToken RequestAgentToken(AgentAccount account)
        {
            using (_taskManager.StartTask("AUTH", "RequestAgentToken", account.DeviceGuid.ToString()))
            {
                int? itemId;
                string login = null;
                if (account.IsServiceLevel)
                {
                    itemId = _windowsAgentController.Value.CheckGuidApiKeyAccessAndGetOrgItemId(account.DeviceGuid, account.ApiKey);
                }
                else if (account.IsUserlessRegistration)
                {
                    itemId = _windowsAgentController.Value.CheckUserlessCredentials(account.Login, account.Password, null)
                        ? _orgController.GetOrganizationDomainByDomain(account.Login)?.ItemId
                        : null;
                }
                else
                {
                    login = account.Login;
                    itemId = _orgController.ValidateCredentials(login, account.Password, null, true) ? _orgController.GetUserOrgItemId(login) : null;
                }

                if (itemId == null)
                {
                    _taskManager.WriteWarning("Invalid agent credentials");
                    return null;
                }

                return IssueAgentToken(itemId.Value, account.DeviceGuid, account.DeviceTypeOrDefault, login, null);
            }
        }

        /// <summary>
        /// A user signed in without a password (device sign-in) renews with the refresh token
        /// GenerateRefreshTokenForUser gave; the new access token is the user's, whose login the
        /// refresh token's row names.
        /// </summary>
        public JwtCynedexToken RefreshAgentToken(RefreshAgentTokenRequest request, string ip)
        {
            JwtTokenResponse refreshed = RefreshDeviceAgentToken(request.RefreshToken, ip);
            int? itemId = refreshed.Result == JwtAuthResultCode.Success ? _orgController.GetUserOrgItemId(refreshed.Username) : null;
            var device = itemId.HasValue ? _windowsAgentController.Value.GetDeviceLiteForOrg(request.DeviceGuid, itemId.Value) : null;
            return itemId.HasValue
                ? IssueAgentToken(itemId.Value, request.DeviceGuid, device?.DeviceType ?? default, refreshed.Username, refreshed.RefreshToken)
                : null;
        }

        /// <summary>
        /// With a device, the login must belong to the device's organization.
        /// </summary>
        public bool ValidateAgentCredentials(string login, string password, Guid? deviceGuid)
        {
            int? itemId = deviceGuid.HasValue ? _windowsAgentController.Value.GetDeviceLite(deviceGuid.Value)?.ItemId : null;
            return (!deviceGuid.HasValue || itemId.HasValue) && _orgController.ValidateCredentials(login, password, itemId, true);
        }

        /// <summary>
        /// Starts a device sign-in: the session waits, under its id, for the user's sign-in at the
        /// URL (Microsoft's sign-in page) to complete it.
        /// </summary>
        public DeviceAuthInitiateResult DeviceAuthInitiate(DeviceAuthInitiateRequest request)
        {
            string sessionId = SecurityUtils.CreateSecureGuid().ToString("N");
            _memoryCache.Set(DeviceAuthSessionKey(sessionId), new DeviceAuthSession { DeviceGuid = request.DeviceGuid, LoginHint = request.LoginHint },
                DeviceAuthSessionLifetime);
            return new DeviceAuthInitiateResult
            {
                SessionId = sessionId,
                LoginUrl = GetExternalLoginChallengeUrl(ExternalLoginDest.User, ExternalLoginType.AzureAD)
            };
        }

        public DeviceAuthPollResult DeviceAuthPoll(DeviceAuthPollRequest request)
        {
            if (!_memoryCache.TryGetValue(DeviceAuthSessionKey(request.SessionId), out DeviceAuthSession session))
            {
                return new DeviceAuthPollResult { Status = "expired", Error = "The sign-in session is unknown or has expired." };
            }

            return new DeviceAuthPollResult { Status = session.Status, Username = session.Username, Token = session.Token, Error = session.Error };
        }

        private static string DeviceAuthSessionKey(string sessionId) => "DeviceAuthSession:" + sessionId;

        private JwtCynedexToken IssueAgentToken(int itemId, Guid deviceGuid, DeviceType deviceType, string login, string refreshToken)
        {
            var org = _orgController.GetOrganization(itemId);
            int ownerId;
            using (var ctx = _dbContextFactory.Create())
            {
                ownerId = ctx.Packages.Where(p => p.PackageID == org.PackageId).Select(p => p.UserID).FirstOrDefault();
            }

            UserInfoInternal owner = ownerId == 0 ? null : _userController.GetUserInternally(ownerId);
            if (owner == null || owner.Status != UserStatus.Active || owner.LoginStatus != UserLoginStatus.Enabled)
            {
                _taskManager.WriteWarning($"The owner of the package of organization {itemId} cannot sign in");
                return null;
            }

            var claims = new List<Claim>
            {
                new(AgentDeviceGuidClaim, deviceGuid.ToString()),
                new(AgentOrgItemIdClaim, itemId.ToString()),
                new(AgentDeviceTypeClaim, ((int)deviceType).ToString())
            };
            if (login != null)
            {
                claims.Add(new(AgentLoginClaim, login));
            }

            var now = DateTime.UtcNow;
            return new JwtCynedexToken
            {
                Token = _jwtTokenService.GenerateAccessToken(owner, claims),
                RefreshToken = refreshToken,
                ValidFrom = now,
                Expiration = now.Add(AuthConsts.JwtAccessTokenExpiration)
            };
        }
    }
}
