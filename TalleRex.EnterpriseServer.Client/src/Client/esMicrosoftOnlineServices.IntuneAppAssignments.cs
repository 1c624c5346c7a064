/*
 * Reads and changes the links between Intune apps and accounts, policy profiles and device
 * settings within an organization by posting requests to the matching esMicrosoftOnlineServices
 * endpoints. Each method builds its address through EnviromentHelper.GetUri, sends the request
 * through the inherited SendPostRequestAsync, and turns an unsuccessful response into the
 * exception from GetException, so callers see failures as thrown exceptions rather than as status
 * values. Most operations come in pairs: an async method that awaits the post, and a blocking twin
 * that runs the same post through AsyncHelpers.RunSync. The methods here keep no fields of their
 * own, so each call stands alone and the calls need no particular order.
 */
using System;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers.Base;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Intune;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
		
		#region Asynchronous

			#region byte

			/// <summary>
			/// Fetches an app's logo as raw bytes. Only an async form is shown for this endpoint,
			/// so synchronous callers have to wait on the returned task themselves.
			/// </summary>
			public async System.Threading.Tasks.Task<byte[]> GetIntuneAppLogoAsync(int intuneAppId)
			{
				// The id is the whole request body rather than a named property, so the body is a
				// bare integer rather than an object with an intuneAppId field.
				var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneAppLogo"), intuneAppId);
				// A failed response is never returned to the caller: GetException supplies the
				// exception to throw, so Data is read only after IsSuccess holds.
				if (!response.IsSuccess)
					throw response.GetException();

				// Data is handed back as received, with no null or length check here, so an empty
				// or missing logo reaches the caller unchanged.
				return response.Data;
			}
			#endregion

			#region IntuneAppOrg[]

			/// <summary>
			/// Blocking form of GetOrgIntuneAppsAsync; the calling thread waits until the post
			/// completes. A null orgItemId is not rejected here and is posted as the bare nullable
			/// value.
			/// </summary>
			public IntuneAppOrg[] GetOrgIntuneApps(int? orgItemId)
			{
				// Passing a lambda rather than a started task means no request exists until
				// RunSync invokes it and waits for the response.
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneApps"), orgItemId));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<IntuneAppOrg[]> GetOrgIntuneAppsAsync(int? orgItemId)
			{
				var response = await SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneApps"), orgItemId);
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region IntuneAppOrg[]

			/// <summary>
			/// Returns the organization's apps filtered by one account; GetAccountIdsByIntuneAppId
			/// asks the reverse question, from one app to its account ids.
			/// </summary>
			public IntuneAppOrg[] GetOrgIntuneAppsByAccountId(int? orgItemId, int accountId)
			{
				// The anonymous object takes its property names from the variable names, so
				// renaming orgItemId or accountId also renames the field in the posted body.
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByAccountId"), new {orgItemId, accountId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			/// <summary>
			/// Async twin of GetOrgIntuneAppsByAccountId, with the same body and the same
			/// throw-on-failure rule.
			/// </summary>
			public async System.Threading.Tasks.Task<IntuneAppOrg[]> GetOrgIntuneAppsByAccountIdAsync(int? orgItemId, int accountId)
			{
				var response = await SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByAccountId"), new {orgItemId, accountId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region IntuneAppOrg[]

			/// <summary>
			/// The posted field is named profileId after the parameter, while the calls keyed by
			/// one app send the related ids as policyIds.
			/// </summary>
			public IntuneAppOrg[] GetOrgIntuneAppsByPolicyId(int? orgItemId, int profileId)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByPolicyId"), new {orgItemId, profileId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<IntuneAppOrg[]> GetOrgIntuneAppsByPolicyIdAsync(int? orgItemId, int profileId)
			{
				var response = await SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByPolicyId"), new {orgItemId, profileId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region void

			/// <summary>
			/// Posts the full appIds array for one account and expects no data back. The array is
			/// not checked here, so null, empty or repeated ids go into the body unchanged.
			/// </summary>
			public void SetIntuneAppsToAccount(int? orgItemId, int accountId, int[] appIds)
			{
				// The non-generic SendPostRequestAsync overload is used because nothing is read
				// from the response beyond IsSuccess.
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppsToAccount"), new {orgItemId, accountId, appIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			/// <summary>
			/// Async twin of SetIntuneAppsToAccount; the task faults with the exception from
			/// GetException when the post fails.
			/// </summary>
			public async System.Threading.Tasks.Task SetIntuneAppsToAccountAsync(int? orgItemId, int accountId, int[] appIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppsToAccount"), new {orgItemId, accountId, appIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Keyed by a profile and carrying a list of apps, the opposite direction of
			/// SetIntuneAppPolicyIds, which is keyed by one app and carries a list of policy ids.
			/// </summary>
			public void SetIntuneAppsToPolicy(int? orgItemId, int profileId, int[] appIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppsToPolicy"), new {orgItemId, profileId, appIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SetIntuneAppsToPolicyAsync(int? orgItemId, int profileId, int[] appIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppsToPolicy"), new {orgItemId, profileId, appIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region int[]

			/// <summary>
			/// Returns only the ids of accounts linked to one app, not account objects; the sync
			/// form blocks through RunSync like the other sync methods.
			/// </summary>
			public int[] GetAccountIdsByIntuneAppId(int? orgItemId, int intuneAppId)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccountIdsByIntuneAppId"), new {orgItemId, intuneAppId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<int[]> GetAccountIdsByIntuneAppIdAsync(int? orgItemId, int intuneAppId)
			{
				var response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAccountIdsByIntuneAppId"), new {orgItemId, intuneAppId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region void

			/// <summary>
			/// Sends the same body shape, orgItemId, intuneAppId and accountIds, as
			/// SaveIntuneAppUsers; only the endpoint path tells the two calls apart, so picking the
			/// wrong method posts identical data to a different operation.
			/// </summary>
			public void SetIntuneAppAccountIds(int? orgItemId, int intuneAppId, int[] accountIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppAccountIds"), new {orgItemId, intuneAppId, accountIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SetIntuneAppAccountIdsAsync(int? orgItemId, int intuneAppId, int[] accountIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppAccountIds"), new {orgItemId, intuneAppId, accountIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Same body as SetIntuneAppAccountIds but a different endpoint; what differs between
			/// the two is decided on the receiving side, not in this code.
			/// </summary>
			public void SaveIntuneAppUsers(int? orgItemId, int intuneAppId, int[] accountIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppUsers"), new {orgItemId, intuneAppId, accountIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppUsersAsync(int? orgItemId, int intuneAppId, int[] accountIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppUsers"), new {orgItemId, intuneAppId, accountIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Uses the same body shape as SetIntuneAppsToAccount, with accountId and appIds, under
			/// a different endpoint path.
			/// </summary>
			public void SaveIntuneAppsForAccount(int? orgItemId, int accountId, int[] appIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForAccount"), new {orgItemId, accountId, appIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppsForAccountAsync(int? orgItemId, int accountId, int[] appIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForAccount"), new {orgItemId, accountId, appIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region int[]

			/// <summary>
			/// Returns the ids of policies linked to one app; the matching writes for the same app
			/// are SetIntuneAppPolicyIds and SaveIntuneAppPolicies.
			/// </summary>
			public int[] GetPolicyIdsByIntuneAppId(int? orgItemId, int intuneAppId)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPolicyIdsByIntuneAppId"), new {orgItemId, intuneAppId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<int[]> GetPolicyIdsByIntuneAppIdAsync(int? orgItemId, int intuneAppId)
			{
				var response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPolicyIdsByIntuneAppId"), new {orgItemId, intuneAppId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region void

			/// <summary>
			/// The ids are posted under the field name policyIds; since anonymous property names
			/// follow variable names, renaming the parameter changes the body.
			/// </summary>
			public void SetIntuneAppPolicyIds(int? orgItemId, int intuneAppId, int[] policyIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppPolicyIds"), new {orgItemId, intuneAppId, policyIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SetIntuneAppPolicyIdsAsync(int? orgItemId, int intuneAppId, int[] policyIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetIntuneAppPolicyIds"), new {orgItemId, intuneAppId, policyIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Same body as SetIntuneAppPolicyIds, posted to a separate endpoint.
			/// </summary>
			public void SaveIntuneAppPolicies(int? orgItemId, int intuneAppId, int[] policyIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppPolicies"), new {orgItemId, intuneAppId, policyIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppPoliciesAsync(int? orgItemId, int intuneAppId, int[] policyIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppPolicies"), new {orgItemId, intuneAppId, policyIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Profile-keyed write carrying app ids; its body matches SetIntuneAppsToPolicy and
			/// only the endpoint path differs.
			/// </summary>
			public void SaveIntuneAppsForPolicy(int? orgItemId, int profileId, int[] appIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForPolicy"), new {orgItemId, profileId, appIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppsForPolicyAsync(int? orgItemId, int profileId, int[] appIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForPolicy"), new {orgItemId, profileId, appIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region IntuneAppOrg[]

			/// <summary>
			/// Returns the organization's apps filtered by one device setting, the setting-keyed
			/// counterpart of the account and policy lookups above.
			/// </summary>
			public IntuneAppOrg[] GetOrgIntuneAppsByDeviceSettingId(int? orgItemId, int settingId)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByDeviceSettingId"), new {orgItemId, settingId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<IntuneAppOrg[]> GetOrgIntuneAppsByDeviceSettingIdAsync(int? orgItemId, int settingId)
			{
				var response = await SendPostRequestAsync<IntuneAppOrg[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOrgIntuneAppsByDeviceSettingId"), new {orgItemId, settingId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region int[]

			/// <summary>
			/// Returns the device setting ids linked to one app, as plain ids.
			/// </summary>
			public int[] GetDeviceSettingIdsByIntuneAppId(int? orgItemId, int intuneAppId)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDeviceSettingIdsByIntuneAppId"), new {orgItemId, intuneAppId}));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			public async System.Threading.Tasks.Task<int[]> GetDeviceSettingIdsByIntuneAppIdAsync(int? orgItemId, int intuneAppId)
			{
				var response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDeviceSettingIdsByIntuneAppId"), new {orgItemId, intuneAppId});
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion

			#region void

			/// <summary>
			/// Writes the device settings for one app as a settingIds array; the array is passed
			/// through without checks, as in the other writes.
			/// </summary>
			public void SaveIntuneAppDeviceSettings(int? orgItemId, int intuneAppId, int[] settingIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppDeviceSettings"), new {orgItemId, intuneAppId, settingIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppDeviceSettingsAsync(int? orgItemId, int intuneAppId, int[] settingIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppDeviceSettings"), new {orgItemId, intuneAppId, settingIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region void

			/// <summary>
			/// Setting-keyed write carrying app ids, the reverse direction of
			/// SaveIntuneAppDeviceSettings.
			/// </summary>
			public void SaveIntuneAppsForDeviceSetting(int? orgItemId, int settingId, int[] appIds)
			{
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForDeviceSetting"), new {orgItemId, settingId, appIds}));
				if (!response.IsSuccess)
					throw response.GetException();
			}
			public async System.Threading.Tasks.Task SaveIntuneAppsForDeviceSettingAsync(int? orgItemId, int settingId, int[] appIds)
			{
				var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SaveIntuneAppsForDeviceSetting"), new {orgItemId, settingId, appIds});
				if (!response.IsSuccess)
					throw response.GetException();

			}
			#endregion

			#region IntuneAppMembershipStatus[]

			/// <summary>
			/// Unlike the other calls, this takes no orgItemId, so the request identifies the
			/// setting alone.
			/// </summary>
			public IntuneAppMembershipStatus[] GetDeviceSettingIntuneAppMembershipStatuses(int settingId)
			{
				// settingId is the whole request body as a bare integer, the same way
				// GetIntuneAppLogoAsync sends its id.
				var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDeviceSettingIntuneAppMembershipStatuses"), settingId));
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			/// <summary>
			/// Async twin that awaits the same post and returns the status array unchanged after a
			/// successful response.
			/// </summary>
			public async System.Threading.Tasks.Task<IntuneAppMembershipStatus[]> GetDeviceSettingIntuneAppMembershipStatusesAsync(int settingId)
			{
				var response = await SendPostRequestAsync<IntuneAppMembershipStatus[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDeviceSettingIntuneAppMembershipStatuses"), settingId);
				if (!response.IsSuccess)
					throw response.GetException();

				return response.Data;
			}
			#endregion	    
		#endregion


    }

}
