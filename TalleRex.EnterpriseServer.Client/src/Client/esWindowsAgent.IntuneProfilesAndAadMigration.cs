/*
 * Client-side calls for Windows agent features: Intune device templates, agentless Intune device
 * profiles, Intune deploy settings, device and asset links, hardware hash export and Azure AD
 * migration steps. Every method posts one request to an endpoint path under esWindowsAgent, built
 * by EnviromentHelper.GetUri. The request carries either a bare argument or an anonymous object
 * that bundles several arguments. Most operations come as a blocking variant, which wraps the
 * async call in AsyncHelpers.RunSync, and an async variant that awaits it. Both variants check
 * IsSuccess and throw the exception the response supplies, so callers never get a failed response
 * object back.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using global::System;
    using System.Threading.Tasks;
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using TalleRex.Base.BaseProxy.Helpers;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Base.Common;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

    public partial class esWindowsAgent : ServiceProxy 
	{
		/// <summary>
		/// Awaits a POST that carries the bare template id and returns the typed response.Data; a
		/// failed response becomes a thrown exception rather than a returned value.
		/// </summary>
		public async global::System.Threading.Tasks.Task<IntuneDeviceTemplate> GetIntuneDeviceTemplateAsync(int templateId)
		{
			var response = await this.SendPostRequestAsync<IntuneDeviceTemplate, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceTemplate"), templateId);
			// The success check comes before Data is read, so Data only ever leaves this method
			// from a successful response.
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Blocking delete: RunSync holds the calling thread until the async POST completes. The
		/// untyped SendPostRequestAsync overload is used because no result is read.
		/// </summary>
		public void DeleteIntuneDeviceTemplate(int templateId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneDeviceTemplate"), templateId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Sends the same request as DeleteIntuneDeviceTemplate but without blocking; both must
		/// keep the same endpoint path to stay interchangeable.
		/// </summary>
		public async global::System.Threading.Tasks.Task DeleteIntuneDeviceTemplateAsync(int templateId)
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneDeviceTemplate"), templateId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Fetches deploy settings for one organization item id. No check is made on Data, so
		/// whatever a successful response holds reaches the caller as is.
		/// </summary>
		public WindowsAgentIntuneDeploySettingsView GetWindowsAgentIntuneDeploySettings(int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<WindowsAgentIntuneDeploySettingsView, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAgentIntuneDeploySettings"), orgItemId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaiting form of the settings lookup; it posts the same bare orgItemId as the blocking
		/// version.
		/// </summary>
		public async global::System.Threading.Tasks.Task<WindowsAgentIntuneDeploySettingsView> GetWindowsAgentIntuneDeploySettingsAsync(int orgItemId)
		{
			var response = await this.SendPostRequestAsync<WindowsAgentIntuneDeploySettingsView, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAgentIntuneDeploySettings"), orgItemId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Wraps both arguments in an anonymous object whose member names come from the parameter
		/// names orgItemId and settings. Renaming either parameter changes the member names in the
		/// payload.
		/// </summary>
		public void SetWindowsAgentIntuneDeploySettings(int orgItemId, WindowsAgentIntuneDeploySettingsView settings)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/SetWindowsAgentIntuneDeploySettings"), new { orgItemId, settings}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Async counterpart of SetWindowsAgentIntuneDeploySettings; its anonymous payload must
		/// keep the same member names as the blocking version.
		/// </summary>
		public async global::System.Threading.Tasks.Task SetWindowsAgentIntuneDeploySettingsAsync(int orgItemId, WindowsAgentIntuneDeploySettingsView settings)
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/SetWindowsAgentIntuneDeploySettings"), new { orgItemId, settings});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Filter, sort, paging and platform arguments pass through unchecked in one anonymous
		/// payload. For example, pageSize 20 and pageIndex 2 are sent as exactly those two numbers;
		/// the client does no paging arithmetic.
		/// </summary>
		public PagedData<IntuneAgentlessDeviceProfile> GetIntuneDeviceAgentlessProfiles(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms, int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<PagedData<IntuneAgentlessDeviceProfile>, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceAgentlessProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async form of the paged query. A null platforms array or a null filterValue goes into
		/// the payload as null rather than being rejected here.
		/// </summary>
		public async global::System.Threading.Tasks.Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneDeviceAgentlessProfilesAsync(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms, int orgItemId)
		{
			var response = await this.SendPostRequestAsync<PagedData<IntuneAgentlessDeviceProfile>, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceAgentlessProfiles"), new { filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Looks up one agentless profile, posting the id on its own rather than inside an object.
		/// </summary>
		public IntuneAgentlessDeviceProfile GetIntuneAgentlessDeviceProfile(int profileId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<IntuneAgentlessDeviceProfile, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetIntuneAgentlessDeviceProfile"), profileId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Non-blocking lookup; it matches the blocking version in endpoint and payload.
		/// </summary>
		public async global::System.Threading.Tasks.Task<IntuneAgentlessDeviceProfile> GetIntuneAgentlessDeviceProfileAsync(int profileId)
		{
			var response = await this.SendPostRequestAsync<IntuneAgentlessDeviceProfile, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetIntuneAgentlessDeviceProfile"), profileId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts the whole profile and returns the int from Data. This method does not write that
		/// value into the passed profile, so callers must keep the return value.
		/// </summary>
		public int CreateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneAgentlessDeviceProfile"), profile));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async create; the returned task's result is the same int read from Data.
		/// </summary>
		public async global::System.Threading.Tasks.Task<int> CreateIntuneAgentlessDeviceProfileAsync(IntuneAgentlessDeviceProfile profile)
		{
			var response = await this.SendPostRequestAsync<int, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneAgentlessDeviceProfile"), profile);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Sends the full profile object and reads no result, so success shows only as the absence
		/// of an exception.
		/// </summary>
		public void UpdateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneAgentlessDeviceProfile"), profile));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaiting update; it uses the untyped overload because nothing comes back.
		/// </summary>
		public async global::System.Threading.Tasks.Task UpdateIntuneAgentlessDeviceProfileAsync(IntuneAgentlessDeviceProfile profile)
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneAgentlessDeviceProfile"), profile);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Blocking delete of one agentless profile by id, with the same shape as
		/// DeleteIntuneDeviceTemplate.
		/// </summary>
		public void DeleteIntuneAgentlessDeviceProfile(int profileId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneAgentlessDeviceProfile"), profileId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Async delete with the same bare profileId payload.
		/// </summary>
		public async global::System.Threading.Tasks.Task DeleteIntuneAgentlessDeviceProfileAsync(int profileId)
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/DeleteIntuneAgentlessDeviceProfile"), profileId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// A null assetId is placed in the payload as null next to deviceId.
		/// </summary>
		public void UpdateDeviceAssetId(int deviceId, int? assetId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceAssetId"), new { deviceId, assetId}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Async form; its payload member names deviceId and assetId must match the blocking
		/// version.
		/// </summary>
		public async global::System.Threading.Tasks.Task UpdateDeviceAssetIdAsync(int deviceId, int? assetId)
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceAssetId"), new { deviceId, assetId});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Returns int? from Data, so a successful response can still yield null. Callers must
		/// treat that null separately from the exception thrown on failure.
		/// </summary>
		public int? GetDeviceIdByAssetId(int assetId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int?, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetDeviceIdByAssetId"), assetId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async lookup with the same nullable result as the blocking version.
		/// </summary>
		public async global::System.Threading.Tasks.Task<int?> GetDeviceIdByAssetIdAsync(int assetId)
		{
			var response = await this.SendPostRequestAsync<int?, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetDeviceIdByAssetId"), assetId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// deviceType is optional. A null is sent in the payload with userId, and the array from
		/// Data is returned without any filtering on the client.
		/// </summary>
		public DeviceInfo[] GetDevicesByUserId(int userId, DeviceType? deviceType)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DeviceInfo[], object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetDevicesByUserId"), new { userId, deviceType}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async variant; it posts the same userId and deviceType pair.
		/// </summary>
		public async global::System.Threading.Tasks.Task<DeviceInfo[]> GetDevicesByUserIdAsync(int userId, DeviceType? deviceType)
		{
			var response = await this.SendPostRequestAsync<DeviceInfo[], object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GetDevicesByUserId"), new { userId, deviceType});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns the string carried in Data for the given organization item id; the client does
		/// not parse or split it.
		/// </summary>
		public string ExportHardwareHash(int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/ExportHardwareHash"), orgItemId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaiting export; it posts the same bare orgItemId.
		/// </summary>
		public async global::System.Threading.Tasks.Task<string> ExportHardwareHashAsync(int orgItemId)
		{
			var response = await this.SendPostRequestAsync<string, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/ExportHardwareHash"), orgItemId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns the bool from Data. False is a normal successful result and differs from a
		/// failed request, which throws instead.
		/// </summary>
		public bool EnableAzureAdMigration(int deviceId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/EnableAzureAdMigration"), deviceId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async enable; it has the same device id payload and bool result.
		/// </summary>
		public async global::System.Threading.Tasks.Task<bool> EnableAzureAdMigrationAsync(int deviceId)
		{
			var response = await this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/EnableAzureAdMigration"), deviceId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Same shape as EnableAzureAdMigration: one device id posted, a bool read back, and
		/// failures thrown.
		/// </summary>
		public bool DisableAzureAdMigration(int deviceId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/DisableAzureAdMigration"), deviceId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async disable that mirrors the blocking version.
		/// </summary>
		public async global::System.Threading.Tasks.Task<bool> DisableAzureAdMigrationAsync(int deviceId)
		{
			var response = await this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/DisableAzureAdMigration"), deviceId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Works at organization level through orgItemId, unlike the enable and disable calls,
		/// which take a deviceId.
		/// </summary>
		public bool IsOrgAzureAdMigrationEnabled(int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/IsOrgAzureAdMigrationEnabled"), orgItemId));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async organization-level check that returns the bool from Data.
		/// </summary>
		public async global::System.Threading.Tasks.Task<bool> IsOrgAzureAdMigrationEnabledAsync(int orgItemId)
		{
			var response = await this.SendPostRequestAsync<bool, object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/IsOrgAzureAdMigrationEnabled"), orgItemId);
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns the raw bytes from Data. An omitted orgItemId defaults to null through
		/// default(int?), and that null is still sent as a payload member next to deviceGuid.
		/// </summary>
		public byte[] GenerateJoinAadPackage(Guid deviceGuid, int? orgItemId = default(int?))
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GenerateJoinAadPackage"), new { deviceGuid, orgItemId}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Async form; omitting orgItemId produces the same payload as the blocking version, with
		/// orgItemId null.
		/// </summary>
		public async global::System.Threading.Tasks.Task<byte[]> GenerateJoinAadPackageAsync(Guid deviceGuid, int? orgItemId = default(int?))
		{
			var response = await this.SendPostRequestAsync<byte[], object>
				(this.EnviromentHelper.GetUri("esWindowsAgent/GenerateJoinAadPackage"), new { deviceGuid, orgItemId});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Takes the same deviceGuid and optional orgItemId pair as GenerateJoinAadPackage but
		/// reads no result.
		/// </summary>
		public void CleanupSourceTenantDevice(Guid deviceGuid, int? orgItemId = default(int?))
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/CleanupSourceTenantDevice"), new { deviceGuid, orgItemId}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaiting cleanup with the same two-member payload.
		/// </summary>
		public async global::System.Threading.Tasks.Task CleanupSourceTenantDeviceAsync(Guid deviceGuid, int? orgItemId = default(int?))
		{
			var response = await this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/CleanupSourceTenantDevice"), new { deviceGuid, orgItemId});
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}

		/// <summary>
		/// Posts deviceGuid and the optional orgItemId, and blocks through RunSync until the
		/// endpoint answers. As with the other void calls, the only signal of the outcome is
		/// whether an exception is thrown.
		/// </summary>
		public void OffboardMdeDevice(Guid deviceGuid, int? orgItemId = default(int?))
		{
			var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync
				(this.EnviromentHelper.GetUri("esWindowsAgent/OffboardMdeDevice"), new { deviceGuid, orgItemId}));
			if(!response.IsSuccess) {
				throw response.GetException();
			}
		}


	}
}
