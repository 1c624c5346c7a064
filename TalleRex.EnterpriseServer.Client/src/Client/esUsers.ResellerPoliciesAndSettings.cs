/*
 * Exposes a set of server operations on user and reseller settings as client calls, each in a
 * blocking form and an awaitable form that post to the same relative path. Every call builds its
 * address with EnviromentHelper.GetUri from an "esUsers/..." path, posts a request body through
 * the inherited SendPostRequestAsync, and inspects the response it gets back. When IsSuccess is
 * false the call throws whatever response.GetException() produces, so a caller receives either
 * Data or an exception, never a failed response. The blocking forms hand the awaitable request to
 * AsyncHelpers.RunSync and return only once it yields a response. None of these methods reads or
 * writes a field declared here, and none depends on another having been called first.
 */
using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esUsers : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		#region Methods
		/// <summary>
		/// Takes no arguments, so it posts an empty anonymous object as the body; on success the
		/// UserSettings in Data is returned as received, with no null check in this method.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserSettings GetAdminGlobalExchangeOnlineSecurityPolicy()
		{
			// The request is wrapped in a lambda so that RunSync starts it and waits for the
			// response; the third argument, true, is passed identically by every call in this
			// file.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminGlobalExchangeOnlineSecurityPolicy"), new {}, true));

			// Checking IsSuccess before touching Data means a failed request surfaces as the
			// exception from GetException instead of handing back whatever Data holds after a
			// failure.
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable counterpart of the method above: it awaits the same request directly instead
		/// of going through RunSync, so the caller's thread is not held while the request runs;
		/// failure handling is the same.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserSettings> GetAdminGlobalExchangeOnlineSecurityPolicyAsync()
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminGlobalExchangeOnlineSecurityPolicy"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// The path string is the only thing tying a method to its server operation, and the
		/// blocking and awaitable forms each repeat it, so renaming an operation means changing
		/// both strings.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserSettings GetAdminSecurityCompliancePolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminSecurityCompliancePolicy"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserSettings> GetAdminSecurityCompliancePolicyAsync()
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminSecurityCompliancePolicy"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same empty-body pattern as the pairs above, returning the UserSettings from Data after
		/// the success check.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserSettings GetAdminAzureBackupReportPolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminAzureBackupReportPolicy"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserSettings> GetAdminAzureBackupReportPolicyAsync()
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAdminAzureBackupReportPolicy"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Also posts an empty body and returns UserSettings; it differs from the admin policy
		/// calls only in the path it targets.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserSettings GetAuthorizerOwnerPolicy()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAuthorizerOwnerPolicy"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserSettings> GetAuthorizerOwnerPolicyAsync()
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetAuthorizerOwnerPolicy"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// The request is typed SendPostRequestAsync&lt;bool, object&gt;, so the flag arrives as
		/// Data and is returned only when the response reports success.
		/// </summary>
		public bool HidePoliciesMenuForResellers()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/HidePoliciesMenuForResellers"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> HidePoliciesMenuForResellersAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/HidePoliciesMenuForResellers"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// From here through the IsMsSqlWebsiteApplicationPoolUsersEnabled pair, every method posts
		/// an empty body and returns a bool; the pairs differ only in their path strings.
		/// </summary>
		public bool IsHostingPlansHiddenForResellers()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsHostingPlansHiddenForResellers"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsHostingPlansHiddenForResellersAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsHostingPlansHiddenForResellers"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public bool IsPeerRolesHiddenForResellers()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsPeerRolesHiddenForResellers"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsPeerRolesHiddenForResellersAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsPeerRolesHiddenForResellers"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same bool-returning, empty-body shape; a failed response throws rather than being read
		/// as false.
		/// </summary>
		public bool IsHostingAddOnsHiddenForResellers()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsHostingAddOnsHiddenForResellers"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsHostingAddOnsHiddenForResellersAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsHostingAddOnsHiddenForResellers"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public bool IsSpaceAddOnsQuotaOverrideHiddenForResellers()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsSpaceAddOnsQuotaOverrideHiddenForResellers"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsSpaceAddOnsQuotaOverrideHiddenForResellersAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsSpaceAddOnsQuotaOverrideHiddenForResellers"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Like the other flag calls, this returns the server's bool unchanged, and it does so only
		/// after IsSuccess is confirmed.
		/// </summary>
		public bool IsListChildCustomersInParentCustomerLists()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsListChildCustomersInParentCustomerLists"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsListChildCustomersInParentCustomerListsAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsListChildCustomersInParentCustomerLists"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public bool IsMsSqlWebsiteApplicationPoolUsersEnabled()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsMsSqlWebsiteApplicationPoolUsersEnabled"), new {}, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<bool> IsMsSqlWebsiteApplicationPoolUsersEnabledAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsMsSqlWebsiteApplicationPoolUsersEnabled"), new {}, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Takes two arguments, which go into an anonymous object whose property names become the
		/// body's fields: GetUserHostSettings(7, "X") posts userId = 7 and settingsName = "X".
		/// Renaming those properties changes the request the server receives.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserSettings GetUserHostSettings(int userId, string settingsName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetUserHostSettings"), new { userId = userId, settingsName = settingsName }, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Builds the same two-property body as the blocking form and awaits the request directly,
		/// so the fields sent are identical in both forms.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserSettings> GetUserHostSettingsAsync(int userId, string settingsName)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserSettings, object>(EnviromentHelper.GetUri("esUsers/GetUserHostSettings"), new { userId = userId, settingsName = settingsName }, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends the user id together with the whole UserSettings object and returns the int from
		/// Data; its meaning comes from the server, and this method passes it through unchanged.
		/// </summary>
		public int UpdateUserSettings(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserSettings"), new { userId = userId, settings = settings }, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<int> UpdateUserSettingsAsync(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserSettings"), new { userId = userId, settings = settings }, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same body shape and int result as UpdateUserSettings; only the target path differs, so
		/// the same UserSettings instance can be posted here without conversion.
		/// </summary>
		public int UpdateUserAccountPolicySettings(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserAccountPolicySettings"), new { userId = userId, settings = settings }, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<int> UpdateUserAccountPolicySettingsAsync(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateUserAccountPolicySettings"), new { userId = userId, settings = settings }, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Follows the update pattern above: userId and settings as named properties, int result,
		/// exception on failure.
		/// </summary>
		public int UpdateAssetTypesSettings(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateAssetTypesSettings"), new { userId = userId, settings = settings }, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<int> UpdateAssetTypesSettingsAsync(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateAssetTypesSettings"), new { userId = userId, settings = settings }, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Another update of the same shape; since all update calls take an identical UserSettings
		/// type, the path string alone decides which operation runs.
		/// </summary>
		public int UpdateEcommerceCreditSettings(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateEcommerceCreditSettings"), new { userId = userId, settings = settings }, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		public async System.Threading.Tasks.Task<int> UpdateEcommerceCreditSettingsAsync(int userId, TalleRex.EnterpriseServer.Base.Users.UserSettings settings)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsers/UpdateEcommerceCreditSettings"), new { userId = userId, settings = settings }, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Uses the SendPostRequestAsync overload with a single type argument because no Data is
		/// read; the response is still checked, so a failed clear throws instead of passing
		/// silently.
		/// </summary>
		public void ClearUserSettingsCache(int userId, string settingsName)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<object>(EnviromentHelper.GetUri("esUsers/ClearUserSettingsCache"), new { userId = userId, settingsName = settingsName }, true));

			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Returns a plain Task; an exception thrown after the failed check is stored in that task
		/// and surfaces when the caller awaits it.
		/// </summary>
		public async System.Threading.Tasks.Task ClearUserSettingsCacheAsync(int userId, string settingsName)
		{
			var response = await SendPostRequestAsync<object>(EnviromentHelper.GetUri("esUsers/ClearUserSettingsCache"), new { userId = userId, settingsName = settingsName }, true);

			if (!response.IsSuccess)
				throw response.GetException();
		}

		/// <summary>
		/// Unlike the other calls with parameters, this one posts userId itself as the body rather
		/// than an object holding a userId property, so GetPasswordPolicy(7) sends the bare value
		/// 7.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy GetPasswordPolicy(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy, object>(EnviromentHelper.GetUri("esUsers/GetPasswordPolicy"), userId, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends the same bare integer body as the blocking form and returns the UserPasswordPolicy
		/// from Data after the success check.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy> GetPasswordPolicyAsync(int userId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPasswordPolicy, object>(EnviromentHelper.GetUri("esUsers/GetPasswordPolicy"), userId, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Uses the same bare-integer body as GetPasswordPolicy; the bool in Data is returned only
		/// once IsSuccess is confirmed, and a failure throws instead of reading as false.
		/// </summary>
		public bool IsTwoFactorProviderRequired(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsTwoFactorProviderRequired"), userId, true));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of the check above; any exception from GetException reaches the caller
		/// when the returned task is awaited.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> IsTwoFactorProviderRequiredAsync(int userId)
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esUsers/IsTwoFactorProviderRequired"), userId, true);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		#endregion

	}
}
