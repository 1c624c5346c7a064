using System;
using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client;

	/// <summary>
	/// Client of the enterprise server's "esAuthentication" routes: the sign-in steps of the portal
	/// (two-factor codes, restore types, sign-in notices). No controller of 023 serves them; the routes
	/// and body names are those of 036's esAuthenticationController. Each method throws the server's
	/// error when the result is not successful. The three that read by user id are GETs there, the rest POSTs.
	/// </summary>
	public partial class esAuthentication : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		public void SetTwoFactorToken(string username, string password, string ip, string token)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuthentication/SetTwoFactorToken"), new { username, password, ip, twoFactorToken = token },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		public bool ValidTwoFactorToken(string username, string password, string ip, string token)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuthentication/ValidTwoFactorToken"), new { username, password, ip, twoFactorToken = token },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public void SendPeerTwoFactorCodeEmail(string username, string password, string code, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuthentication/SendPeerTwoFactorCodeEmail"), new { username, password, code, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		public void SendPeerTwoFactorCodeSms(string username, string password, string code, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuthentication/SendPeerTwoFactorCodeSms"), new { username, password, code, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		public void SendLoginSuccessEmailNotification(string login, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuthentication/SendLoginSuccessEmailNotification"), new { login, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		public void SendLoginFailEmailNotification(string login, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esAuthentication/SendLoginFailEmailNotification"), new { login, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		public bool IsFirstInstall(string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esAuthentication/IsFirstInstall"), ip,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public UserSettings GetControlPolicy(int userId)
		{
			var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<UserSettings>(
				EnviromentHelper.GetUri("esAuthentication/GetControlPolicy/" + userId)));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuthentication/ChangeUserFirstUsernameAndPassword"), new { userId, username, password, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public UserInfo GetUserByUsernamePassword(string username, string password, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserInfo, object>(
				EnviromentHelper.GetUri("esAuthentication/GetUserByUsernamePassword"), new { username, password, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public string GetPasswordPolicy(string username, string code, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esAuthentication/GetPasswordPolicy"), new { username, code, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public int RestorePasswordChange(string username, string code, string newPassword, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuthentication/RestorePasswordChange"), new { username, code, newPassword, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public int GetUserIdByUsername(string username, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuthentication/GetUserIdByUsername/" + Uri.EscapeDataString(username ?? "")), ip,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public UserRestoreType[] GetRestoreTypes(string username, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRestoreType[], object>(
				EnviromentHelper.GetUri("esAuthentication/GetRestoreTypes/" + Uri.EscapeDataString(username ?? "")), ip,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public PeerInvitation GetPeerInvitationByUserId(int userId)
		{
			var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<PeerInvitation>(
				EnviromentHelper.GetUri("esAuthentication/GetPeerInvitationByUserId/" + userId)));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public bool PeerInvitationIsExpired(int userId)
		{
			var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<bool>(
				EnviromentHelper.GetUri("esAuthentication/PeerInvitationIsExpired/" + userId)));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public string GetTwoFactorRequiredProvider(int userId)
		{
			var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(
				EnviromentHelper.GetUri("esAuthentication/GetTwoFactorRequiredProvider/" + userId)));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
	

		public int AuthenticateUser(string username, string password, string ip)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuthentication/AuthenticateUser"), new { username, password, ip },
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		public int SendPasswordReminder(string username, string ip, UserRestoreTypes type)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esAuthentication/SendPasswordReminder/" + Uri.EscapeDataString(username ?? "") + "/" + type), ip,
				true, CancellationToken.None));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
	}
