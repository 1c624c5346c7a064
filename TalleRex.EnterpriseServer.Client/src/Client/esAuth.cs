/*
 * Client-side proxy that turns each authentication-related operation into one POST to a route of
 * the form "esAuth/<Name>" and hands back the response data. Every operation comes as a pair, a
 * blocking method and an Async one, which post the same route with the same body and use the same
 * failure handling. The body is either an anonymous object built from the parameters, a single
 * bare value, or an empty object. The only state involved is whatever the inherited ServiceProxy
 * keeps. No argument is validated here, so nulls and out-of-range values are sent exactly as
 * given.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Client;

	/// <summary>
	/// SendPostRequestAsync is called unqualified and no static import supplies it, so it must come
	/// from ServiceProxy or a class above it. Transport, serialization and the meaning of its third
	/// argument all live there.
	/// </summary>
	public class esAuth : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// Takes no arguments but still sends an empty anonymous object rather than null, so the
		/// request always carries an object body with no members.
		/// </summary>
		public  UserSettings GetBrandingPolicy()
		{
			// RunSync is handed the same call the Async twin awaits, and its value is used on the
			// next line, so the calling thread waits for the whole round trip.
			// CancellationToken.None means a caller cannot abandon a request that hangs.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(
				EnviromentHelper.GetUri("esAuth/GetBrandingPolicy"), new { },
				true, CancellationToken.None));

			// A failed result is never returned. GetException supplies what is thrown, so callers
			// see an exception instead of a result with IsSuccess false, and Data is read only
			// after success.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Same route, body and checks as the blocking method above, but it awaits the request
		/// instead of blocking. A change to the route string or the body must be made in both
		/// methods, or the two variants will diverge.
		/// </summary>
		public async Task<UserSettings> GetBrandingPolicyAsync()
		{
			var result = await SendPostRequestAsync<UserSettings, object>(
				EnviromentHelper.GetUri("esAuth/GetBrandingPolicy"), new { },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Sends userId and ip together as members of one anonymous object.
		/// </summary>
		public  UserPasswordPolicy GetFirstInstallPasswordPolicy(int userId, string ip)
		{
			// An anonymous type takes its member names from the parameter names, so renaming
			// userId or ip here renames the members of the object passed to SendPostRequestAsync.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserPasswordPolicy, object>(
				EnviromentHelper.GetUri("esAuth/GetFirstInstallPasswordPolicy"), new { userId, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<UserPasswordPolicy> GetFirstInstallPasswordPolicyAsync(int userId, string ip)
		{
			var result = await SendPostRequestAsync<UserPasswordPolicy, object>(
				EnviromentHelper.GetUri("esAuth/GetFirstInstallPasswordPolicy"), new { userId, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Unlike most methods here, the ip string is passed as the whole body rather than wrapped
		/// in an object, so no member name goes with it.
		/// </summary>
		public  bool IsFirstInstall(string ip)
		{
			// If ip is null, the body argument itself is null, because nothing checks it first.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsFirstInstall"), ip,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<bool> IsFirstInstallAsync(string ip)
		{
			var result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsFirstInstall"), ip,
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Username, password and ip are sent as given, with no local length or format checks. The
		/// int result is returned unchanged, and this proxy gives it no meaning.
		/// </summary>
		public  int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuth/ChangeUserFirstUsernameAndPassword"), new { userId, username, password, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// The plaintext password goes into the anonymous object, so it reaches
		/// SendPostRequestAsync unaltered.
		/// </summary>
		public async Task<int> ChangeUserFirstUsernameAndPasswordAsync(int userId, string username, string password, string ip)
		{
			var result = await SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuth/ChangeUserFirstUsernameAndPassword"), new { userId, username, password, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Both enum values are sent inside one object, so the server receives them as named
		/// members called destination and externalLoginType.
		/// </summary>
		public  bool IsExternalLoginEnabled(ExternalLoginDest destination, ExternalLoginType externalLoginType)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsExternalLoginEnabled"), new { destination, externalLoginType },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<bool> IsExternalLoginEnabledAsync(ExternalLoginDest destination, ExternalLoginType externalLoginType)
		{
			var result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsExternalLoginEnabled"), new { destination, externalLoginType },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Takes the same destination and login type as IsExternalLoginEnabled and returns the
		/// string from the response as it arrives. A null Data on success is passed straight
		/// through.
		/// </summary>
		public  string GetExternalLoginChallengeUrl(ExternalLoginDest destination, ExternalLoginType externalLoginType)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetExternalLoginChallengeUrl"), new { destination, externalLoginType },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<string> GetExternalLoginChallengeUrlAsync(ExternalLoginDest destination, ExternalLoginType externalLoginType)
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetExternalLoginChallengeUrl"), new { destination, externalLoginType },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Only the login type is sent, and as a bare enum value rather than inside an object,
		/// unlike the two methods above that also send destination.
		/// </summary>
		public  string GetExternalLoginLogoutUrl(ExternalLoginType externalLoginType)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetExternalLoginLogoutUrl"), externalLoginType,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<string> GetExternalLoginLogoutUrlAsync(ExternalLoginType externalLoginType)
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetExternalLoginLogoutUrl"), externalLoginType,
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// The AuthResultBase is returned without being inspected. The IsSuccess check covers only
		/// the request, so any outcome carried inside the AuthResultBase is for the caller to
		/// check.
		/// </summary>
		public  AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip)
		{
			// The generic arguments give the response type as a wrapped array of
			// UserPasswordRestoreTypeAddress and the request type as plain object, which lets any
			// anonymous object serve as the body.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<UserPasswordRestoreTypeAddress[]>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordRestoreTypes"), new { username, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<UserPasswordRestoreTypeAddress[]>> GetPasswordRestoreTypesAsync(string username, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<UserPasswordRestoreTypeAddress[]>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordRestoreTypes"), new { username, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Forwards the chosen restore type together with username, recaptcha and ip. The bool
		/// inside AuthResultBase is passed back as received.
		/// </summary>
		public  AuthResultBase<bool> SendPasswordRestoreCode(string username, UserPasswordRestoreType type, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<bool>, object>(
				EnviromentHelper.GetUri("esAuth/SendPasswordRestoreCode"), new { username, type, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<bool>> SendPasswordRestoreCodeAsync(string username, UserPasswordRestoreType type, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<bool>, object>(
				EnviromentHelper.GetUri("esAuth/SendPasswordRestoreCode"), new { username, type, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Sends the code argument along with username, recaptcha and ip. Whatever
		/// ReissueRestoreCodeResult reports is left for the caller to interpret.
		/// </summary>
		public  AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<ReissueRestoreCodeResult>, object>(
				EnviromentHelper.GetUri("esAuth/ReissuePasswordRestoreCode"), new { username, code, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<ReissueRestoreCodeResult>> ReissuePasswordRestoreCodeAsync(string username, string code, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<ReissueRestoreCodeResult>, object>(
				EnviromentHelper.GetUri("esAuth/ReissuePasswordRestoreCode"), new { username, code, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// This is the only restore call that carries both code and a new password. Like the
		/// others, it returns AuthResultBase untouched even when the request succeeded.
		/// </summary>
		public  AuthResultBase<RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<RestorePasswordResultCode>, object>(
				EnviromentHelper.GetUri("esAuth/RestorePassword"), new { username, code, password, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<RestorePasswordResultCode>> RestorePasswordAsync(string username, string code, string password, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<RestorePasswordResultCode>, object>(
				EnviromentHelper.GetUri("esAuth/RestorePassword"), new { username, code, password, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Posts the same four values as ReissuePasswordRestoreCode, but returns a
		/// UserPasswordPolicy wrapped in AuthResultBase.
		/// </summary>
		public  AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordPolicy"), new { username, code, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<UserPasswordPolicy>> GetPasswordPolicyAsync(string username, string code, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordPolicy"), new { username, code, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// breachTolerance is sent as given, so zero, negative values and int.MaxValue all go
		/// through unchecked. Any meaning of the number is decided by the server.
		/// </summary>
		public  bool IsPasswordCompromised(string password, int breachTolerance)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsPasswordCompromised"), new { password, breachTolerance },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<bool> IsPasswordCompromisedAsync(string password, int breachTolerance)
		{
			var result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsPasswordCompromised"), new { password, breachTolerance },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Passes the AuthLogin instance itself as the body, so its own members form the request
		/// rather than a wrapper object named data.
		/// </summary>
		public  AuthResult Login(AuthLogin data)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResult, object>(
				EnviromentHelper.GetUri("esAuth/Login"), data,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResult> LoginAsync(AuthLogin data)
		{
			var result = await SendPostRequestAsync<AuthResult, object>(
				EnviromentHelper.GetUri("esAuth/Login"), data,
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Wraps the request object and ip in an anonymous object, so the body has a member named
		/// request that contains the JwtTokenRequest, with ip beside it, not the request's members
		/// at the top level.
		/// </summary>
		public  JwtTokenResponse IssueJwtToken(JwtTokenRequest request, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JwtTokenResponse, object>(
				EnviromentHelper.GetUri("esAuth/IssueJwtToken"), new { request, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<JwtTokenResponse> IssueJwtTokenAsync(JwtTokenRequest request, string ip)
		{
			var result = await SendPostRequestAsync<JwtTokenResponse, object>(
				EnviromentHelper.GetUri("esAuth/IssueJwtToken"), new { request, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// The refresh token string travels in the body next to ip. The JwtTokenResponse from the
		/// reply is returned without being examined.
		/// </summary>
		public  JwtTokenResponse RefreshJwtToken(string refreshToken, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JwtTokenResponse, object>(
				EnviromentHelper.GetUri("esAuth/RefreshJwtToken"), new { refreshToken, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<JwtTokenResponse> RefreshJwtTokenAsync(string refreshToken, string ip)
		{
			var result = await SendPostRequestAsync<JwtTokenResponse, object>(
				EnviromentHelper.GetUri("esAuth/RefreshJwtToken"), new { refreshToken, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// userId is posted as a bare int, the same way IsFirstInstall posts its ip string, so the
		/// body carries no member name.
		/// </summary>
		public  bool RevokeJwtRefreshToken(int userId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/RevokeJwtRefreshToken"), userId,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<bool> RevokeJwtRefreshTokenAsync(int userId)
		{
			var result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/RevokeJwtRefreshToken"), userId,
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Carries the isExternalLogin flag in addition to the credentials. A false flag is still
		/// sent as a member of the object, not left out.
		/// </summary>
		public  AuthResultBase<UserPasswordPolicy> GetPasswordPolicyByPassword(string username, string password, bool isExternalLogin, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordPolicyByPassword"), new { username, password, isExternalLogin, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<UserPasswordPolicy>> GetPasswordPolicyByPasswordAsync(string username, string password, bool isExternalLogin, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esAuth/GetPasswordPolicyByPassword"), new { username, password, isExternalLogin, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// The KeyValue array is placed in the body as it is. A null or empty array is forwarded
		/// without a check, and ExternalAuthResult comes back untouched.
		/// </summary>
		public  ExternalAuthResult ExternalLogin(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalAuthResult, object>(
				EnviromentHelper.GetUri("esAuth/ExternalLogin"), new { dest, type, args },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<ExternalAuthResult> ExternalLoginAsync(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
		{
			var result = await SendPostRequestAsync<ExternalAuthResult, object>(
				EnviromentHelper.GetUri("esAuth/ExternalLogin"), new { dest, type, args },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Takes the same three arguments as ExternalLogin and builds an identical body. Only the
		/// route and the string result type differ.
		/// </summary>
		public  string SaveExternalLoginIdentitySession(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/SaveExternalLoginIdentitySession"), new { dest, type, args },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<string> SaveExternalLoginIdentitySessionAsync(ExternalLoginDest dest, ExternalLoginType type, KeyValue[] args)
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/SaveExternalLoginIdentitySession"), new { dest, type, args },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Sends username and ip, and the bool in Data is returned directly, so a successful
		/// request always yields either true or false.
		/// </summary>
		public  bool IsCaptchaRequired(string username, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsCaptchaRequired"), new { username, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<bool> IsCaptchaRequiredAsync(string username, string ip)
		{
			var result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuth/IsCaptchaRequired"), new { username, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// An empty object body with a string reply. The key text is returned exactly as the
		/// service sends it.
		/// </summary>
		public  string GetRecaptchaPublicKey()
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetRecaptchaPublicKey"), new { },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<string> GetRecaptchaPublicKeyAsync()
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GetRecaptchaPublicKey"), new { },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Uses the non-generic SendPostRequestAsync, because no response data is expected. The
		/// method either returns normally or throws.
		/// </summary>
		public  void WriteAuditLog(AuditLogSeverity severity, AuditLogSource source, string taskName, string itemName, string message)
		{
			// The lambda returns the non-generic task, and RunSync still yields a result with
			// IsSuccess, so failures surface here the same way as in the typed calls.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuth/WriteAuditLog"), new { severity, source, taskName, itemName, message },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		/// <summary>
		/// Awaits the untyped request and only checks for success. The returned Task completes with
		/// no value.
		/// </summary>
		public async Task WriteAuditLogAsync(AuditLogSeverity severity, AuditLogSource source, string taskName, string itemName, string message)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuth/WriteAuditLog"), new { severity, source, taskName, itemName, message },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		/// <summary>
		/// linkCode replaces username as the identifier in this request. AuthResultBase is returned
		/// as received, without inspection.
		/// </summary>
		public  AuthResultBase<InviteUserPasswordPolicyResult> GetInviteUserPasswordPolicyByLinkCode(string linkCode, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<InviteUserPasswordPolicyResult>, object>(
				EnviromentHelper.GetUri("esAuth/GetInviteUserPasswordPolicyByLinkCode"), new { linkCode, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<InviteUserPasswordPolicyResult>> GetInviteUserPasswordPolicyByLinkCodeAsync(string linkCode, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<InviteUserPasswordPolicyResult>, object>(
				EnviromentHelper.GetUri("esAuth/GetInviteUserPasswordPolicyByLinkCode"), new { linkCode, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// The int inside AuthResultBase is passed through, and this proxy gives it no meaning. The
		/// password and link code are sent in the same anonymous object.
		/// </summary>
		public  AuthResultBase<int> ChangePasswordByLinkCode(string linkCode, string password, string recaptcha, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuthResultBase<int>, object>(
				EnviromentHelper.GetUri("esAuth/ChangePasswordByLinkCode"), new { linkCode, password, recaptcha, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<AuthResultBase<int>> ChangePasswordByLinkCodeAsync(string linkCode, string password, string recaptcha, string ip)
		{
			var result = await SendPostRequestAsync<AuthResultBase<int>, object>(
				EnviromentHelper.GetUri("esAuth/ChangePasswordByLinkCode"), new { linkCode, password, recaptcha, ip },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Posts the UserInfo instance itself as the body, not wrapped, and returns the generated
		/// script text exactly as received.
		/// </summary>
		public  string GenerateChatBeaconIntegrationScript(UserInfo userInfo)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GenerateChatBeaconIntegrationScript"), userInfo,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		public async Task<string> GenerateChatBeaconIntegrationScriptAsync(UserInfo userInfo)
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuth/GenerateChatBeaconIntegrationScript"), userInfo,
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Another call with no arguments that posts an empty object. The RecaptchaSettingsSafe
		/// from Data is returned without changes.
		/// </summary>
		public  RecaptchaSettingsSafe GetRecaptchaSettings()
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<RecaptchaSettingsSafe, object>(
				EnviromentHelper.GetUri("esAuth/GetRecaptchaSettings"), new { },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		/// <summary>
		/// Mirrors GetRecaptchaSettings, with the same route, empty body and failure handling, but
		/// awaits the request instead of blocking.
		/// </summary>
		public async Task<RecaptchaSettingsSafe> GetRecaptchaSettingsAsync()
		{
			var result = await SendPostRequestAsync<RecaptchaSettingsSafe, object>(
				EnviromentHelper.GetUri("esAuth/GetRecaptchaSettings"), new { },
				true, CancellationToken.None);

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
	}
