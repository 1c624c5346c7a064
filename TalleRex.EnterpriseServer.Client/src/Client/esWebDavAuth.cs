/*
 * Exposes authentication operations as client methods, each of which POSTs its arguments to a
 * route under esWebDavAuth and returns the deserialized result. The operations cover external and
 * credential login, password policy lookup, restore-code sending and reissuing, password restore,
 * and chat script generation. Every operation comes as a blocking method and an async twin that
 * share the same route string and payload shape. Both forms call the inherited
 * SendPostRequestAsync with throwIfFailed: true, then throw the response's own exception when
 * IsSuccess is false and otherwise return Data. The blocking form runs that same request through
 * AsyncHelpers.RunSync.
 */
using System;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.Common;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// The class adds no fields, so any ordering needed between calls comes from the base proxy or
	/// the server, not from this class.
	/// </summary>
	public class esWebDavAuth : TalleRex.Base.BaseProxy.Base.ServiceProxy	{
	
		/// <summary>
		/// The type and args are wrapped in an anonymous object under the names type and args, and
		/// args is forwarded as given, including null or an empty array.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.ExternalAuthResult ExternalLogin(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, TalleRex.Providers.Base.Common.KeyValue[] args)
		{
			// RunSync is handed a lambda, so the request task is created inside the helper rather
			// than before the call, and this method returns only after the request has completed.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.ExternalAuthResult, object>(
				EnviromentHelper.GetUri("esWebDavAuth/ExternalLogin"),
				new
				{
					type = type, args = args
				},
				throwIfFailed: true));
			// This is checked even though throwIfFailed is true, so a response marked unsuccessful
			// can never fall through and hand back its Data.
			if (!response.IsSuccess)
			{
				// The exception comes from the response itself, so callers see whatever error it
				// carries rather than one built here.
				throw response.GetException();
			}

			// Data is returned exactly as received, with no null check or copying in this method.
			return response.Data;
		}

		
		/// <summary>
		/// This is the awaitable twin of ExternalLogin: same route, same payload, same failure
		/// handling, without blocking the caller.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.ExternalAuthResult> ExternalLoginAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, TalleRex.Providers.Base.Common.KeyValue[] args)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.ExternalAuthResult, object>(
				EnviromentHelper.GetUri("esWebDavAuth/ExternalLogin"),
				new
				{
					type = type, args = args
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// The WebDavAuthLogin object is sent as the request body itself, not wrapped in an
		/// anonymous object like the argument lists of the other methods.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.WebDavAuthResult Login(TalleRex.EnterpriseServer.Base.Auth.WebDavAuthLogin data)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.WebDavAuthResult, object>(
				EnviromentHelper.GetUri("esWebDavAuth/Login"),
				data,
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of Login. Any change to the route or to the body must be mirrored
		/// in the blocking version.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.WebDavAuthResult> LoginAsync(TalleRex.EnterpriseServer.Base.Auth.WebDavAuthLogin data)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.WebDavAuthResult, object>(
				EnviromentHelper.GetUri("esWebDavAuth/Login"),
				data,
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// All four strings are forwarded unvalidated inside one anonymous object; a null username,
		/// code, recaptcha or ip reaches the server as is.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy> GetPasswordPolicy(string username, string code, string recaptcha, string ip)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordPolicy"),
				new
				{
					username = username, code = code, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This mirrors GetPasswordPolicy, and the result is wrapped in AuthResultBase rather than
		/// returned as a bare policy.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy>> GetPasswordPolicyAsync(string username, string code, string recaptcha, string ip)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordPolicy"),
				new
				{
					username = username, code = code, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// itemId is posted as a bare integer body rather than as a named field. Unlike the
		/// unauthenticated lookup, the result is a plain UserPasswordPolicy with no AuthResultBase
		/// wrapper.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy GetPasswordPolicyForAuthenticatedUser(int itemId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordPolicyForAuthenticatedUser"),
				itemId,
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin, with the same bare-integer body and unwrapped return type.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy> GetPasswordPolicyForAuthenticatedUserAsync(int itemId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordPolicyForAuthenticatedUser"),
				itemId,
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// The body has the same four fields as GetPasswordPolicy; only the route and the result
		/// type, ReissueRestoreCodeResult, differ.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.ReissueRestoreCodeResult> ReissuePasswordRestoreCode(string username, string code, string recaptcha, string ip)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.ReissueRestoreCodeResult>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/ReissuePasswordRestoreCode"),
				new
				{
					username = username, code = code, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of ReissuePasswordRestoreCode, sharing its route and anonymous
		/// payload.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.ReissueRestoreCodeResult>> ReissuePasswordRestoreCodeAsync(string username, string code, string recaptcha, string ip)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.ReissueRestoreCodeResult>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/ReissuePasswordRestoreCode"),
				new
				{
					username = username, code = code, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// The new password travels in the anonymous body next to the code, and no length or format
		/// check happens on this side.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.RestorePasswordResultCode> RestorePassword(string username, string code, string password, string recaptcha, string ip)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.RestorePasswordResultCode>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/RestorePassword"),
				new
				{
					username = username, code = code, password = password, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of RestorePassword. The result wraps a RestorePasswordResultCode
		/// inside AuthResultBase.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.RestorePasswordResultCode>> RestorePasswordAsync(string username, string code, string password, string recaptcha, string ip)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Auth.RestorePasswordResultCode>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/RestorePassword"),
				new
				{
					username = username, code = code, password = password, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// The restore type enum is sent in the field named type alongside username, recaptcha and
		/// ip; the boolean result sits inside AuthResultBase.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<bool> SendPasswordRestoreCode(string username, TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreType type, string recaptcha, string ip)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<bool>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/SendPasswordRestoreCode"),
				new
				{
					username = username, type = type, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of SendPasswordRestoreCode, with identical route and body.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<bool>> SendPasswordRestoreCodeAsync(string username, TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreType type, string recaptcha, string ip)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<bool>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/SendPasswordRestoreCode"),
				new
				{
					username = username, type = type, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// This call sends no code field, only username, recaptcha and ip. The result wraps an
		/// array of UserPasswordRestoreTypeAddress, returned as received.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreTypeAddress[]>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordRestoreTypes"),
				new
				{
					username = username, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of GetPasswordRestoreTypes.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreTypeAddress[]>> GetPasswordRestoreTypesAsync(string username, string recaptcha, string ip)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Auth.AuthResultBase<TalleRex.EnterpriseServer.Base.Users.UserPasswordRestoreTypeAddress[]>, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GetPasswordRestoreTypes"),
				new
				{
					username = username, recaptcha = recaptcha, ip = ip
				},
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// userInfo is the whole request body, and the result is the raw string from the response's
		/// Data.
		/// </summary>
		public string GenerateChatBeaconIntegrationScriptWebDavPortal(TalleRex.EnterpriseServer.Base.Users.WebDavLoginUserInfo userInfo)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
			SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GenerateChatBeaconIntegrationScriptWebDavPortal"),
				userInfo,
				throwIfFailed: true));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		
		/// <summary>
		/// This is the async twin of GenerateChatBeaconIntegrationScriptWebDavPortal, with the same
		/// route, body and string result.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GenerateChatBeaconIntegrationScriptWebDavPortalAsync(TalleRex.EnterpriseServer.Base.Users.WebDavLoginUserInfo userInfo)
		{
			var response = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esWebDavAuth/GenerateChatBeaconIntegrationScriptWebDavPortal"),
				userInfo,
				throwIfFailed: true);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}
}
}
