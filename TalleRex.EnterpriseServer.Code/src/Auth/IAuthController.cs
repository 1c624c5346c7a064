/*
 * Contract for the main sign-in surface: password login and logout, external identity providers,
 * password restore and policy checks, and issuing, refreshing and revoking JWT tokens for users,
 * devices, automation clients and the desktop agent. Every member returning AuthResultBase<T> also
 * takes a recaptcha value and the caller's ip.
 */
using System;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Auth
{
	public interface IAuthController
	{
		string GetExternalLoginChallengeUrl(ExternalLoginDest destination, ExternalLoginType externalLoginType);
		bool IsExternalLoginEnabled(ExternalLoginDest destination, ExternalLoginType externalLoginType);
		string GetExternalLoginLogoutUrl(ExternalLoginType externalLoginType);

		ExternalLoginResponse GetExternalLoginIdentity(
			ExternalLoginDest dest,
			ExternalLoginType type,
			KeyValue[] args);

		ExternalAuthResult ExternalLogin(
			ExternalLoginDest dest,
			ExternalLoginType type,
			KeyValue[] args);

		/// <summary>
		/// Returns a string; GetExternalLoginIdentitySession takes a session id string and may
		/// return null, so callers must handle a missing session.
		/// </summary>
		string SaveExternalLoginIdentitySession(
			ExternalLoginDest dest,
			ExternalLoginType type,
			KeyValue[] args);

		string? GetExternalLoginIdentitySession(string sessionId);
		AuthResult Login(AuthLogin data);
		void Logout();

		string GetRecaptchaPublicKey();
		/// <summary>
		/// Takes the username and ip, the same pair the recaptcha-guarded calls below receive.
		/// </summary>
		bool IsCaptchaRequired(string username, string ip);
		AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip);
		AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip);
		AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip);
		AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip);

		void WriteAuditLog(AuditLogSeverity severity, AuditLogSource source, string taskName, string itemName, string message);

		AuthResultBase<InviteUserPasswordPolicyResult> GetInviteUserPasswordPolicyByLinkCode(string code, string recaptcha, string ip);
		AuthResultBase<int> ChangePasswordByLinkCode(string linkCode, string password, string recaptcha, string ip);
		AuthResultBase<UserPasswordPolicy> GetPasswordPolicyByPassword(string username, string password, bool isExternalLogin, string recaptcha, string ip);
		AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip);

		/// <summary>
		/// The token calls that also take the caller's ip are IssueJwtToken, RefreshJwtToken,
		/// RefreshDeviceAgentToken and RefreshAgentToken.
		/// </summary>
		JwtTokenResponse IssueJwtToken(JwtTokenRequest request, string ip);

		JwtTokenResponse RefreshJwtToken(string refreshToken, string ip);

		/// <summary>
		/// Revocation works either by user id or by the refresh token string, and reports the
		/// outcome as a bool.
		/// </summary>
		bool RevokeJwtRefreshToken(int userId);

		bool RevokeJwtRefreshTokenByValue(string refreshToken);

		JwtTokenResponse IssueJwtTokenForUser(int userId);

		JwtTokenResponse GenerateRefreshTokenForUser(string username);

		JwtTokenResponse RefreshDeviceAgentToken(string refreshToken, string ip);

		/// <summary>
		/// ExchangeCode takes this code together with the same clientId and redirectUri parameters,
		/// and returns a JwtTokenResponse.
		/// </summary>
		string CreateAuthorizationCode(int userId, string clientId, string redirectUri);

		JwtTokenResponse ExchangeCode(string code, string clientId, string redirectUri);

		/// <summary>
		/// Unlike the other refresh calls, this one takes a clientId alongside the refresh token
		/// and no ip.
		/// </summary>
		JwtTokenResponse RefreshAutomationJwtToken(string refreshToken, string clientId);

		/// <summary>
		/// The desktop agent's sign-in; the token's claims name the device (AuthController.Agent*Claim).
		/// </summary>
		JwtCynedexToken RequestAgentToken(AgentAccount account);
		/// <summary>
		/// Agent tokens use JwtCynedexToken rather than JwtTokenResponse; deviceGuid in
		/// ValidateAgentCredentials is nullable.
		/// </summary>
		JwtCynedexToken RefreshAgentToken(RefreshAgentTokenRequest request, string ip);
		bool ValidateAgentCredentials(string login, string password, Guid? deviceGuid);
		/// <summary>
		/// Device authorization is split into an initiate call and a poll call, each with its own
		/// request and result types.
		/// </summary>
		DeviceAuthInitiateResult DeviceAuthInitiate(DeviceAuthInitiateRequest request);
		DeviceAuthPollResult DeviceAuthPoll(DeviceAuthPollRequest request);
	}
}
