using System.Linq;
using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client;

	/// <summary>
	/// The sign-in steps of the portal (ES.Services.Authentication) in the forms its screens call them, each posted to
	/// the enterprise server's action that serves it: the sign-in itself, its two-factor codes and notices on esAuth
	/// (esAuth/Login sends the code of a sign-in's first step, checks the code entered and sends the success notice
	/// itself; a code the portal makes is kept by esAuth/SetTwoFactorToken), the password restore on esAuth's restore
	/// steps and its account checks, the branding and captcha settings on esAuth, the signed-in user's settings on
	/// esUsers, the master key on esSystem. Each method throws the server's error when the call fails.
	/// </summary>
	public partial class esAuthentication : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		private T Post<T>(string route, object body) =>
			AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(EnviromentHelper.GetUri(route), body, true, CancellationToken.None)).EnsureSuccessWithData();

		private void Post(string route, object body) =>
			AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(route), body, true, CancellationToken.None)).EnsureSuccess();

		private AuthResult Login(string username, string password, string ip, string twoFactorCode, TwoFactorProvider provider) =>
			Post<AuthResult>("esAuth/Login", new AuthLogin { Login = username, Password = password, Ip = ip, TwoFactorCode = twoFactorCode, TwoFactorProvider = provider });

		/// <summary>Whether the code completes the sign-in (esAuth/Login with the code, which the server made and keeps).</summary>
		public bool ValidTwoFactorToken(string username, string password, string ip, string token)
		{
			var result = Login(username, password, ip, token, TwoFactorProvider.None).Result;
			return result == AuthResultCode.Success || result == AuthResultCode.SuccessExternalLoginRequired;
		}

		/// <summary>Keeps the code for the account of these credentials (esAuth/SetTwoFactorToken), which ValidTwoFactorToken then checks.</summary>
		public void SetTwoFactorToken(string username, string password, string ip, string twoFactorToken)
		{
			Post("esAuth/SetTwoFactorToken", new { username, password, ip, twoFactorToken });
		}

		/// <summary>Mails the code to the account of these credentials (esAuth/SendPeerTwoFactorCodeEmail).</summary>
		public void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip)
		{
			Post("esAuth/SendPeerTwoFactorCodeEmail", new { username, password, code, ip });
		}

		/// <summary>Sends the code by SMS to the account of these credentials (esAuth/SendPeerTwoFactorCodeSms).</summary>
		public void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip)
		{
			Post("esAuth/SendPeerTwoFactorCodeSms", new { username, password, code, ip });
		}

		public void SendLoginFailEmailNotification(string login, string ip)
		{
			Post("esAuth/SendLoginFailEmailNotification", new { login, ip });
		}

		public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
		{
			Post("esAuth/SendManyUsernamesLoginFailEmailNotification", new { loginNames, ip });
		}

		public UserSettings GetBrandingPolicy() => Post<UserSettings>("esAuth/GetBrandingPolicy", new { });

		/// <summary>The logo of the branding policy (esAuth/GetBrandingPolicy).</summary>
		public string GetLogotypeImageData() => GetBrandingPolicy()?[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];

		/// <summary>The captcha's public settings (esAuth/GetRecaptchaSettings): no private key, the server checks the captcha itself.</summary>
		public RechaptchaSettings GetRecaptchaSettings() => Post<RechaptchaSettings>("esAuth/GetRecaptchaSettings", new { });

		/// <summary>The external sign-in settings of a destination: the administrator's user settings of that name (esUsers/GetUserSettings).</summary>
		public UserSettings GetExternalLoginSettings(ExternalLoginDest dest) =>
			Post<UserSettings>("esUsers/GetUserSettings", new { userId = 1, settingsName = dest.GetUserSettingsName() });

		/// <summary>
		/// null when the user's policy requires no second factor, else the empty string: a factor is required and the
		/// policy names no provider to the portal (esUsers/IsTwoFactorProviderRequired).
		/// </summary>
		public string GetTwoFactorRequiredProvider(int userId) => Post<bool>("esUsers/IsTwoFactorProviderRequired", new { userId }) ? "" : null;

		/// <summary>The account signed in with these credentials (esUsers/GetUserByUsername, asked as that user).</summary>
		public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
		{
			var users = new esUsers { EnviromentHelper = EnviromentHelper, Username = username, Password = password };
			return users.GetUserByUsername(username);
		}

		/// <summary>The id of the account of that name (esAuth/GetUserIdByUsername): 0 when there is none.</summary>
		public int GetUserIdByUsername(string username, string ip) => Post<int>("esAuth/GetUserIdByUsername", new { username, ip });

		/// <summary>The user's pending peer invitation (esAuth/GetPeerInvitationByUserId): null when there is none.</summary>
		public PeerInvitation GetPeerInvitationByUserId(int userId) => Post<PeerInvitation>("esAuth/GetPeerInvitationByUserId", new { userId });

		/// <summary>Whether the peer's invitation code has expired (esAuth/PeerInvitationIsExpired).</summary>
		public bool PeerInvitationIsExpired(int userId) => Post<bool>("esAuth/PeerInvitationIsExpired", new { userId });

		/// <summary>The ways a restore code can reach the user (esAuth/GetPasswordRestoreTypes): none for an unknown user.</summary>
		public UserRestoreType[] GetRestoreTypes(string username, string ip) =>
			Post<AuthResultBase<UserPasswordRestoreTypeAddress[]>>("esAuth/GetPasswordRestoreTypes", new { username, recaptcha = (string)null, ip })
				.Result?.Where(t => t.Type != UserPasswordRestoreType.OneTimePassword)
				.Select(t => new UserRestoreType { Type = (UserRestoreTypes)t.Type, Address = t.Address }).ToArray();

		/// <summary>Sends a restore code (esAuth/SendPasswordRestoreCode): 0 when it went out, else a failure code.</summary>
		public int SendPasswordReminder(string username, string ip, UserRestoreTypes type) =>
			Post<AuthResultBase<bool>>("esAuth/SendPasswordRestoreCode", new { username, type = (UserPasswordRestoreType)type, recaptcha = (string)null, ip }).Result
				? 0 : BusinessErrorCodes.ERROR_USER_NOT_FOUND;

		/// <summary>
		/// Checks a restore code (esAuth/ReissuePasswordRestoreCode): when it is valid the server replaces it with the
		/// new code it hands back, which the next steps then carry.
		/// </summary>
		public ReissueRestoreCodeResult VerifyRestoreCode(string username, string code, string ip) =>
			Post<AuthResultBase<ReissueRestoreCodeResult>>("esAuth/ReissuePasswordRestoreCode", new { username, code, recaptcha = (string)null, ip }).Result;

		/// <summary>The password policy for a restoring user with a valid code (esAuth/GetPasswordPolicy).</summary>
		public UserPasswordPolicy GetPasswordPolicy(string username, string code, string ip) =>
			Post<AuthResultBase<UserPasswordPolicy>>("esAuth/GetPasswordPolicy", new { username, code, recaptcha = (string)null, ip }).Result;

		/// <summary>Sets the restoring user's new password (esAuth/RestorePassword): 0 when set, else a failure code.</summary>
		public int RestorePasswordChange(string username, string code, string newPassword, string ip)
		{
			switch (Post<AuthResultBase<RestorePasswordResultCode>>("esAuth/RestorePassword", new { username, code, password = newPassword, recaptcha = (string)null, ip }).Result)
			{
				case RestorePasswordResultCode.Success: return 0;
				case RestorePasswordResultCode.NewPasswordPolicyHistoryError: return BusinessErrorCodes.ERROR_USER_PASSWORD_HISTORY;
				case RestorePasswordResultCode.NoPasswordPolicyToUse: return -151;
				default: return BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE;
			}
		}

		/// <summary>Restores the master key (esSystem/RestoreMasterKeyWithPassword, the password as the body): true when it succeeded.</summary>
		public bool RestoreMasterKeyWithPassword(string password)
		{
			Post("esSystem/RestoreMasterKeyWithPassword", password);
			return true;
		}
	}
