/*
 * Client-side wrappers that call server endpoints under the esWindowsAgent route for diagnostic
 * bundle links and downloads, telemetry data and tokens, geolocation lookups and a few device
 * operations. Each operation comes as a synchronous method and an async twin. Both build the same
 * relative URI through EnviromentHelper.GetUri, post the same body with SendPostRequestAsync, and
 * throw the exception from response.GetException() when IsSuccess is false. Methods with a result
 * hand back the response's Data unchanged, so a null or empty payload reaches the caller as it is.
 * The methods keep no state of their own between calls.
 */
namespace TalleRex.EnterpriseServer.Client;

using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
	/// <summary>
	/// Synchronous variant: AsyncHelpers.RunSync runs the same POST as the async twin and yields
	/// its response, so this call does not return until the request has finished. The anonymous
	/// body takes its property names from the parameters, so bundleId 7, sendTo and no orgItemId
	/// give { bundleId = 7, sendTo, orgItemId = null }, and renaming a parameter renames the
	/// property that is sent.
	/// </summary>
	public DiagnosticBundleDownloadLink CreateDiagnosticBundleDownloadLink(int bundleId, string sendTo, int? orgItemId = default)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DiagnosticBundleDownloadLink, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateDiagnosticBundleDownloadLink"),
			new { bundleId, sendTo, orgItemId}, true));

		// A failed response is never returned as a value; the caller gets the exception built by
		// GetException instead, and Data is not read.
		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Must stay in step with the synchronous method above, with the same route string and the same
	/// body shape, or the two variants will reach different endpoints.
	/// </summary>
	public async Task<DiagnosticBundleDownloadLink> CreateDiagnosticBundleDownloadLinkAsync(int bundleId, string sendTo, int? orgItemId = default)
	{
		var response = await this.SendPostRequestAsync<DiagnosticBundleDownloadLink, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateDiagnosticBundleDownloadLink"),
			new { bundleId, sendTo, orgItemId}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// orgItemId defaults to null, and the body object always carries an orgItemId property, null
	/// when the caller omits it.
	/// </summary>
	public DiagnosticBundleRedemption GetDiagnosticBundleDirectDownload(int bundleId, int? orgItemId = default)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleDirectDownload"),
			new { bundleId, orgItemId}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<DiagnosticBundleRedemption> GetDiagnosticBundleDirectDownloadAsync(int bundleId, int? orgItemId = default)
	{
		var response = await this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleDirectDownload"),
			new { bundleId, orgItemId}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Follows the same pattern as the direct download call, with the same bundleId and optional
	/// orgItemId body, but the result is deserialized as DiagnosticBundleAssistantLink.
	/// </summary>
	public DiagnosticBundleAssistantLink GetDiagnosticBundleAssistantLink(int bundleId, int? orgItemId = default)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DiagnosticBundleAssistantLink, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleAssistantLink"),
			new { bundleId, orgItemId}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<DiagnosticBundleAssistantLink> GetDiagnosticBundleAssistantLinkAsync(int bundleId, int? orgItemId = default)
	{
		var response = await this.SendPostRequestAsync<DiagnosticBundleAssistantLink, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleAssistantLink"),
			new { bundleId, orgItemId}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Redeems a public link by its code. The ipAddress string is passed on as given, with no
	/// format or null check in this method.
	/// </summary>
	public DiagnosticBundleRedemption RedeemDiagnosticBundlePublicLink(string linkCode, string ipAddress)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/RedeemDiagnosticBundlePublicLink"),
			new { linkCode, ipAddress}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundlePublicLinkAsync(string linkCode, string ipAddress)
	{
		var response = await this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/RedeemDiagnosticBundlePublicLink"),
			new { linkCode, ipAddress}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// A second redemption path, keyed by a Guid token and a pincode instead of a link code. It
	/// returns the same DiagnosticBundleRedemption type as the public link and direct download
	/// calls, so callers can handle all three results alike.
	/// </summary>
	public DiagnosticBundleRedemption RedeemDiagnosticBundleDownloadLink(Guid tokenGuid, string pincode)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/RedeemDiagnosticBundleDownloadLink"),
			new { tokenGuid, pincode}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundleDownloadLinkAsync(Guid tokenGuid, string pincode)
	{
		var response = await this.SendPostRequestAsync<DiagnosticBundleRedemption, object>(this.EnviromentHelper.GetUri("esWindowsAgent/RedeemDiagnosticBundleDownloadLink"),
			new { tokenGuid, pincode}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Example: deviceId 5 with two DateTime values posts { deviceId = 5, dateStart, dateEnd } to
	/// esWindowsAgent/GetTelemetry. The dates go as they are, with no check here that the start
	/// comes before the end and no change to their Kind.
	/// </summary>
	public TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TelemetryInfo[], object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetry"),
			new { deviceId, dateStart, dateEnd}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<TelemetryInfo[]> GetTelemetryAsync(int deviceId, DateTime dateStart, DateTime dateEnd)
	{
		var response = await this.SendPostRequestAsync<TelemetryInfo[], object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetry"),
			new { deviceId, dateStart, dateEnd}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Takes no arguments yet still posts an empty anonymous object as the body, like the relay
	/// status and geolocation key calls.
	/// </summary>
	public string GetTelemetryTokenPublicKey()
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryTokenPublicKey"),
			new { }, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<string> GetTelemetryTokenPublicKeyAsync()
	{
		var response = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryTokenPublicKey"),
			new { }, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// The body is an empty object, so the result depends only on the server side and on the
	/// proxy's own setup.
	/// </summary>
	public TelemetryRelayStatus GetTelemetryRelayStatus()
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TelemetryRelayStatus, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryRelayStatus"),
			new { }, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<TelemetryRelayStatus> GetTelemetryRelayStatusAsync()
	{
		var response = await this.SendPostRequestAsync<TelemetryRelayStatus, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryRelayStatus"),
			new { }, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// deviceId and subject travel together in one body object; a null subject is sent without any
	/// check here.
	/// </summary>
	public TelemetryHubTokenResult GetTelemetryHubToken(int deviceId, string subject)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TelemetryHubTokenResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryHubToken"),
			new { deviceId, subject}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<TelemetryHubTokenResult> GetTelemetryHubTokenAsync(int deviceId, string subject)
	{
		var response = await this.SendPostRequestAsync<TelemetryHubTokenResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetTelemetryHubToken"),
			new { deviceId, subject}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Returns the server's string unchanged; a successful response with null Data becomes a null
	/// return.
	/// </summary>
	public string GetGeoLocationApiKey()
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetGeoLocationApiKey"),
			new { }, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<string> GetGeoLocationApiKeyAsync()
	{
		var response = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetGeoLocationApiKey"),
			new { }, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Returns the decimal array as the server sent it. This code does not check its length or
	/// which element holds what.
	/// </summary>
	public decimal[] GeocodeOrganizationLocation(int orgItemId, int organizationLocationId)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<decimal[], object>(this.EnviromentHelper.GetUri("esWindowsAgent/GeocodeOrganizationLocation"),
			new { orgItemId, organizationLocationId}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<decimal[]> GeocodeOrganizationLocationAsync(int orgItemId, int organizationLocationId)
	{
		var response = await this.SendPostRequestAsync<decimal[], object>(this.EnviromentHelper.GetUri("esWindowsAgent/GeocodeOrganizationLocation"),
			new { orgItemId, organizationLocationId}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Unlike most methods here, the bare accountId int is posted as the body rather than wrapped
	/// in an anonymous object, so the body is a plain number such as 42 rather than { accountId =
	/// 42 }.
	/// </summary>
	public bool IsRemoteAdUser(int accountId)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esWindowsAgent/IsRemoteAdUser"),
			accountId, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<bool> IsRemoteAdUserAsync(int accountId)
	{
		var response = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esWindowsAgent/IsRemoteAdUser"),
			accountId, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Uses the non-generic SendPostRequestAsync because no payload is read back. Only success is
	/// checked, and a failed response still throws. exclusionReasonUpdatedBy may be null and is
	/// sent as such.
	/// </summary>
	public void UpdateDeviceExclusionReasonData(int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceExclusionReasonData"),
			new { deviceId, excludeFromIntuneCompliance, exclusionReason, exclusionReasonUpdatedBy}, true));

		if (!response.IsSuccess)
			throw response.GetException();

	}
	/// <summary>
	/// The async twin of the update above. It completes without a value once the response reports
	/// success.
	/// </summary>
	public async Task UpdateDeviceExclusionReasonDataAsync(int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceExclusionReasonData"),
			new { deviceId, excludeFromIntuneCompliance, exclusionReason, exclusionReasonUpdatedBy}, true);

		if (!response.IsSuccess)
			throw response.GetException();

	}
	/// <summary>
	/// Like IsRemoteAdUser, posts the bare deviceId as the body rather than an object with a
	/// deviceId property.
	/// </summary>
	public string GetUniqueDeviceName(int deviceId)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetUniqueDeviceName"),
			deviceId, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	public async Task<string> GetUniqueDeviceNameAsync(int deviceId)
	{
		var response = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esWindowsAgent/GetUniqueDeviceName"),
			deviceId, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Identifies the device by a Guid, where the other device calls here use an int deviceId.
	/// orgItemId is optional and is sent as null when it is not given.
	/// </summary>
	public DeviceRenamedResult DeviceRenamed(Guid deviceGuid, string name, int? orgItemId = default)
	{
		var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DeviceRenamedResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/DeviceRenamed"),
			new { deviceGuid, name, orgItemId}, true));

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
	/// <summary>
	/// Must match the synchronous DeviceRenamed in route and body, including the optional
	/// orgItemId.
	/// </summary>
	public async Task<DeviceRenamedResult> DeviceRenamedAsync(Guid deviceGuid, string name, int? orgItemId = default)
	{
		var response = await this.SendPostRequestAsync<DeviceRenamedResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/DeviceRenamed"),
			new { deviceGuid, name, orgItemId}, true);

		if (!response.IsSuccess)
			throw response.GetException();

		return response.Data;
	}
}
