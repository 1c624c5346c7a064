/*
 * Exposes organization-level operations as client calls. Each public method posts a payload to an
 * esOrganizations/... endpoint through the inherited SendPostRequestAsync, then turns the reply
 * into either a return value or an exception. Methods come in pairs: a blocking form that wraps
 * the request in AsyncHelpers.RunSync, and an awaitable Async form that builds the same payload
 * for the same endpoint. Every method checks IsSuccess first and throws whatever GetException
 * returns when it is false, so callers never receive a failed result object. Data-returning
 * methods hand back result.Data as received, while void methods only check success.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;


namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : ServiceProxy
	{
		#region Entra Account Assignments
		/// <summary>
		/// Blocking variant: it returns only after the request completes, because RunSync yields
		/// the finished result object that is inspected right away. The payload and endpoint must
		/// match RemoveUserEntraAccessAssignmentAsync so that both forms behave alike.
		/// </summary>
		public EntraAccessAssignmentRemovingType RemoveUserEntraAccessAssignment(int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType)
		{
			// The anonymous object's property names form the request payload, so renaming one
			// changes what the endpoint receives. For example, accessItemId must keep that exact
			// name for the server to bind it. The enum accessItemType travels alongside the ids.
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<EntraAccessAssignmentRemovingType, object>(EnviromentHelper.GetUri("esOrganizations/RemoveUserEntraAccessAssignment"), new
				{
					accessUserId = accessUserId,
					accessItemId = accessItemId,
					pamRequestId = pamRequestId,
					updatedBy = updatedBy,
					accessItemType = accessItemType
				}, true));
			// A failed response becomes an exception here rather than a default value. Without
			// this check, callers would get result.Data from an unsuccessful call and could not
			// tell it apart from a real answer.
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Awaitable twin of RemoveUserEntraAccessAssignment. Any change to the endpoint path or
		/// payload fields has to be made in both methods, since nothing shared builds them.
		/// </summary>
		public async System.Threading.Tasks.Task<EntraAccessAssignmentRemovingType> RemoveUserEntraAccessAssignmentAsync(int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType)
		{
			var result = await SendPostRequestAsync<EntraAccessAssignmentRemovingType, object>(EnviromentHelper.GetUri("esOrganizations/RemoveUserEntraAccessAssignment"), new
				{
					accessUserId = accessUserId,
					accessItemId = accessItemId,
					pamRequestId = pamRequestId,
					updatedBy = updatedBy,
					accessItemType = accessItemType
				}, true);
			// As in the blocking form, failure surfaces as the exception from GetException, thrown
			// after the await completes.
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		#endregion

		/// <summary>
		/// Posts the token Guid and user id and returns the integer the endpoint reports. This
		/// method adds no meaning to that number, and it throws instead of returning when IsSuccess
		/// is false.
		/// </summary>
		public int SendPrivilegedAccessCreationConfirmEmail(System.Guid accessTokenGuid, int userId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SendPrivilegedAccessCreationConfirmEmail"), new
				{
					accessTokenGuid = accessTokenGuid,
					userId = userId
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of SendPrivilegedAccessCreationConfirmEmail; it uses the same endpoint and
		/// the same two payload fields.
		/// </summary>
		public async System.Threading.Tasks.Task<int> SendPrivilegedAccessCreationConfirmEmailAsync(System.Guid accessTokenGuid, int userId)
		{
			var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SendPrivilegedAccessCreationConfirmEmail"), new
				{
					accessTokenGuid = accessTokenGuid,
					userId = userId
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Same shape as the email variant, but it targets the
		/// SendPrivilegedAccessCreationConfirmSms endpoint. The two differ only in the URI string,
		/// so a copy-paste edit that leaves the wrong path would silently call the other action.
		/// </summary>
		public int SendPrivilegedAccessCreationConfirmSms(System.Guid accessTokenGuid, int userId)
		{
			var result = AsyncHelpers.RunSync(() => 
				SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SendPrivilegedAccessCreationConfirmSms"), new
				{
					accessTokenGuid = accessTokenGuid,
					userId = userId
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of SendPrivilegedAccessCreationConfirmSms, with an identical payload.
		/// </summary>
		public async System.Threading.Tasks.Task<int> SendPrivilegedAccessCreationConfirmSmsAsync(System.Guid accessTokenGuid, int userId)
		{
			var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SendPrivilegedAccessCreationConfirmSms"), new
				{
					accessTokenGuid = accessTokenGuid,
					userId = userId
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Returns the boolean answer from the server. userSamAccountName defaults to null, and in
		/// that case the payload still carries the field, with a null value rather than omitting
		/// it.
		/// </summary>
		public bool CheckPhoneNumberIsInUse(int itemId, string phoneNumber, string userSamAccountName = null)
		{
			// All three arguments go in one object, so a caller that skips the optional name sends
			// itemId and phoneNumber plus a null userSamAccountName.
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckPhoneNumberIsInUse"), new
				{
					itemId = itemId,
					phoneNumber = phoneNumber,
					userSamAccountName = userSamAccountName
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of CheckPhoneNumberIsInUse, with the same optional parameter and default.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> CheckPhoneNumberIsInUseAsync(int itemId, string phoneNumber, string userSamAccountName = null)
		{
			var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckPhoneNumberIsInUse"), new
				{
					itemId = itemId,
					phoneNumber = phoneNumber,
					userSamAccountName = userSamAccountName
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Uses the non-generic SendPostRequestAsync, so no data is read back and success is the
		/// only outcome checked.
		/// </summary>
		public void DeletePasswordresetAccessToken(int itemId, System.Guid accessToken)
		{
			var response = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeletePasswordresetAccessToken"), new
				{
					itemId = itemId,
					accessToken = accessToken
				}, true));
			// The only observable effect for the caller is this throw; a successful call returns
			// with nothing to inspect.
			if (!response.IsSuccess) { throw response.GetException(); }
		}

		/// <summary>
		/// Async form of DeletePasswordresetAccessToken; it completes with no value once the
		/// success check passes.
		/// </summary>
		public async System.Threading.Tasks.Task DeletePasswordresetAccessTokenAsync(int itemId, System.Guid accessToken)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeletePasswordresetAccessToken"), new
				{
					itemId = itemId,
					accessToken = accessToken
				}, true);
			if (!response.IsSuccess) { throw response.GetException(); }
		}

		/// <summary>
		/// Sends the response string together with the item id and token Guid. The local is named
		/// responseResult so that it does not clash with the response parameter.
		/// </summary>
		public void SetAccessTokenResponse(int itemId, System.Guid accessToken, string response)
		{
			var responseResult = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetAccessTokenResponse"), new
				{
					itemId = itemId,
					accessToken = accessToken,
					response = response
				}, true));
			// Throws on failure; on success the method simply returns, as the server sends back no
			// data.
			if (!responseResult.IsSuccess) { throw responseResult.GetException(); }
		}

		/// <summary>
		/// Async form of SetAccessTokenResponse, with the same three-field payload.
		/// </summary>
		public async System.Threading.Tasks.Task SetAccessTokenResponseAsync(int itemId, System.Guid accessToken, string response)
		{
			var responseResult = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetAccessTokenResponse"), new
				{
					itemId = itemId,
					accessToken = accessToken,
					response = response
				}, true);
			if (!responseResult.IsSuccess) { throw responseResult.GetException(); }
		}

		/// <summary>
		/// Returns the AccessToken deserialized from the reply. The payload field is named token
		/// here, unlike accessToken in the delete and set calls, and each name has to match its own
		/// endpoint.
		/// </summary>
		public AccessToken GetPasswordresetAccessToken(int itemId, System.Guid token)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<AccessToken, object>(EnviromentHelper.GetUri("esOrganizations/GetPasswordresetAccessToken"), new
				{
					itemId = itemId,
					token = token
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of GetPasswordresetAccessToken, using the same token field name.
		/// </summary>
		public async System.Threading.Tasks.Task<AccessToken> GetPasswordresetAccessTokenAsync(int itemId, System.Guid token)
		{
			var result = await SendPostRequestAsync<AccessToken, object>(EnviromentHelper.GetUri("esOrganizations/GetPasswordresetAccessToken"), new
				{
					itemId = itemId,
					token = token
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Posts the settings object together with itemId and returns the server's integer result
		/// unchanged.
		/// </summary>
		public int UpdateOrganizationGeneralSettings(int itemId, OrganizationGeneralSettings settings)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationGeneralSettings"), new
				{
					itemId = itemId,
					settings = settings
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of UpdateOrganizationGeneralSettings.
		/// </summary>
		public async System.Threading.Tasks.Task<int> UpdateOrganizationGeneralSettingsAsync(int itemId, OrganizationGeneralSettings settings)
		{
			var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationGeneralSettings"), new
				{
					itemId = itemId,
					settings = settings
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// The request body is the bare itemId rather than a wrapper object, unlike the
		/// multi-argument calls, so the endpoint receives a single value instead of a named field.
		/// </summary>
		public OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<OrganizationGeneralSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGeneralSettings"), itemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of GetOrganizationGeneralSettings, which also sends the raw itemId.
		/// </summary>
		public async System.Threading.Tasks.Task<OrganizationGeneralSettings> GetOrganizationGeneralSettingsAsync(int itemId)
		{
			var result = await SendPostRequestAsync<OrganizationGeneralSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGeneralSettings"), itemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Sends destinationOrgItemId as the whole body and returns the string from result.Data.
		/// Whatever the server returns, including null, is passed through as is.
		/// </summary>
		public string GetMigrationSourceOrganizationName(int destinationOrgItemId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationSourceOrganizationName"), destinationOrgItemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Async form of GetMigrationSourceOrganizationName.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetMigrationSourceOrganizationNameAsync(int destinationOrgItemId)
		{
			var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationSourceOrganizationName"), destinationOrgItemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Write counterpart to GetOrganizationO365Settings. It wraps itemId and settings in one
		/// object and reads no data back.
		/// </summary>
		public void UpdateOrganizationO365Settings(int itemId, OrganizationO365Settings settings)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationO365Settings"), new
				{
					itemId = itemId,
					settings = settings
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Async form of UpdateOrganizationO365Settings.
		/// </summary>
		public async System.Threading.Tasks.Task UpdateOrganizationO365SettingsAsync(int itemId, OrganizationO365Settings settings)
		{
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationO365Settings"), new
				{
					itemId = itemId,
					settings = settings
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Sends the bare itemId. It differs from GetOrganizationO365SettingsWithoutCache only in
		/// the endpoint path; the payload and return type are the same.
		/// </summary>
		public OrganizationO365Settings GetOrganizationO365Settings(int itemId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<OrganizationO365Settings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365Settings"), itemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async System.Threading.Tasks.Task<OrganizationO365Settings> GetOrganizationO365SettingsAsync(int itemId)
		{
			var result = await SendPostRequestAsync<OrganizationO365Settings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365Settings"), itemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Identical to GetOrganizationO365Settings except for the endpoint path. Any difference in
		/// the data returned comes from the server side.
		/// </summary>
		public OrganizationO365Settings GetOrganizationO365SettingsWithoutCache(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => 
				SendPostRequestAsync<OrganizationO365Settings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365SettingsWithoutCache"), itemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async System.Threading.Tasks.Task<OrganizationO365Settings> GetOrganizationO365SettingsWithoutCacheAsync(int itemId)
		{
			var result = await SendPostRequestAsync<OrganizationO365Settings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365SettingsWithoutCache"), itemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// The nullable Guid lets the server reply with no value. Callers get null in that case,
		/// rather than an exception, as long as IsSuccess is true.
		/// </summary>
		public System.Guid? GetOrganizationO365TenantId(int itemId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<System.Guid?, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365TenantId"), itemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async System.Threading.Tasks.Task<System.Guid?> GetOrganizationO365TenantIdAsync(int itemId)
		{
			var result = await SendPostRequestAsync<System.Guid?, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365TenantId"), itemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Returns the tenant info object for the item, with the raw itemId as the body.
		/// </summary>
		public OrganizationO365TenantInfo GetOrganizationO365TenantInfo(int itemId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<OrganizationO365TenantInfo, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365TenantInfo"), itemId, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async System.Threading.Tasks.Task<OrganizationO365TenantInfo> GetOrganizationO365TenantInfoAsync(int itemId)
		{
			var result = await SendPostRequestAsync<OrganizationO365TenantInfo, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationO365TenantInfo"), itemId, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Same payload shape as the general and O365 settings updates, but it targets the password
		/// settings endpoint and returns nothing.
		/// </summary>
		public void UpdateOrganizationPasswordSettings(int itemId, OrganizationPasswordSettings settings)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationPasswordSettings"), new
				{
					itemId = itemId,
					settings = settings
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		public async System.Threading.Tasks.Task UpdateOrganizationPasswordSettingsAsync(int itemId, OrganizationPasswordSettings settings)
		{
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationPasswordSettings"), new
				{
					itemId = itemId,
					settings = settings
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Returns the array of ids from result.Data unchanged. The arguments go in a named object
		/// because the endpoint takes two values.
		/// </summary>
		public int[] GetOrganizationAccountsBySignatureId(int orgItemId, int signatureId)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsBySignatureId"), new
				{
					orgItemId = orgItemId,
					signatureId = signatureId
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async System.Threading.Tasks.Task<int[]> GetOrganizationAccountsBySignatureIdAsync(int orgItemId, int signatureId)
		{
			var result = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsBySignatureId"), new
				{
					orgItemId = orgItemId,
					signatureId = signatureId
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Sends the full accountIds array along with the organization and signature ids, and
		/// throws if the server reports failure. GetOrganizationAccountsBySignatureId reads the
		/// same pairing of signature and organization.
		/// </summary>
		public void UpdateEmailSignatureAccounts(int orgItemId, int signatureId, int[] accountIds)
		{
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateEmailSignatureAccounts"), new
				{
					orgItemId = orgItemId,
					signatureId = signatureId,
					accountIds = accountIds
				}, true));
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Async form of UpdateEmailSignatureAccounts, with the same three-field payload.
		/// </summary>
		public async System.Threading.Tasks.Task UpdateEmailSignatureAccountsAsync(int orgItemId, int signatureId, int[] accountIds)
		{
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateEmailSignatureAccounts"), new
				{
					orgItemId = orgItemId,
					signatureId = signatureId,
					accountIds = accountIds
				}, true);
			if (!result.IsSuccess) { throw result.GetException(); }
		}
	}
}
