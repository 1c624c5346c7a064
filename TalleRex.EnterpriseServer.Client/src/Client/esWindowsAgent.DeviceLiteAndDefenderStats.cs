/*
 * A client proxy that reaches the server's esWindowsAgent endpoints for device membership in
 * organizations, device records and API keys, installed applications, remote-access and WSUS data,
 * Defender results, DEX events and device stats. Each operation builds its address with
 * EnviromentHelper.GetUri from "esWindowsAgent/" plus the operation name, posts through the
 * inherited SendPostRequestAsync with a final true, and checks the response with EnsureSuccess
 * when nothing is returned or with EnsureSuccessWithData when a value is. Most operations come as
 * a pair: a blocking form that wraps the same post in AsyncHelpers.RunSync, and an awaitable Async
 * form. IsDeviceDeletedInOrg exists only as an Async method and GetDeviceStats only as a blocking
 * one. No state is kept between calls here, so the methods can be called in any order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Client;
#pragma warning disable CS1591 // Suppress missing XML comments

public partial class esWindowsAgent : ServiceProxy
{
    // IsDeviceDeletedInOrg [bool], [System.Guid], [int]
    public async Task<bool> IsDeviceDeletedInOrgAsync(System.Guid guid, int orgItemId)
        => (await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceDeletedInOrg"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccessWithData();
    // IsOrganizationItem [bool], [int], [string], [NULLABLE System.Guid]
    public bool IsOrganizationItem(int serviceItemId, string entryPoint, System.Guid? deviceGuid = null)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsOrganizationItem"), new { serviceItemId = serviceItemId, entryPoint = entryPoint, deviceGuid = deviceGuid }, true)).EnsureSuccessWithData();
    /// <summary>
    /// The body is an anonymous object whose property names are written out explicitly, so renaming
    /// a method parameter leaves the request unchanged, while renaming a property changes what is
    /// sent. deviceGuid defaults to null and is still included as a property when omitted.
    /// </summary>
    public async Task<bool> IsOrganizationItemAsync(int serviceItemId, string entryPoint, System.Guid? deviceGuid = null)
        => (await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsOrganizationItem"), new { serviceItemId = serviceItemId, entryPoint = entryPoint, deviceGuid = deviceGuid }, true)).EnsureSuccessWithData();
    // EnsureDeviceForOrg [VOID], [System.Guid], [int]
    public void EnsureDeviceForOrg(System.Guid guid, int orgItemId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/EnsureDeviceForOrg"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccess();
    /// <summary>
    /// Uses the non-generic SendPostRequestAsync, so only EnsureSuccess is applied and no data is
    /// read from the response. The blocking EnsureDeviceForOrg above posts the same body to the
    /// same address.
    /// </summary>
    public async Task EnsureDeviceForOrgAsync(System.Guid guid, int orgItemId)
        => (await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/EnsureDeviceForOrg"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccess();
    // RecoverDeletedDevice [VOID], [int]
    public void RecoverDeletedDevice(int deviceId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RecoverDeletedDevice"), deviceId, true)).EnsureSuccess();
    /// <summary>
    /// The deviceId is posted as a bare int rather than wrapped in an object, unlike the
    /// two-argument calls, so the body is the number itself.
    /// </summary>
    public async Task RecoverDeletedDeviceAsync(int deviceId)
        => (await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RecoverDeletedDevice"), deviceId, true)).EnsureSuccess();
    // GetDeviceLiteWithApiKey [DeviceInfoLiteApiKey], [System.Guid]
    public DeviceInfoLiteApiKey GetDeviceLiteWithApiKey(System.Guid guid)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfoLiteApiKey, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteWithApiKey"), guid, true)).EnsureSuccessWithData();
    /// <summary>
    /// The guid is posted as a bare value, and the result is typed as DeviceInfoLiteApiKey through
    /// the generic SendPostRequestAsync&lt;DeviceInfoLiteApiKey, object&gt;. The ForOrg variant
    /// below differs only in its address and in adding orgItemId, which is why its body becomes an
    /// object.
    /// </summary>
    public async Task<DeviceInfoLiteApiKey> GetDeviceLiteWithApiKeyAsync(System.Guid guid)
        => (await SendPostRequestAsync<DeviceInfoLiteApiKey, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteWithApiKey"), guid, true)).EnsureSuccessWithData();
    // GetDeviceLiteWithApiKeyForOrg [DeviceInfoLiteApiKey], [System.Guid], [int]
    public DeviceInfoLiteApiKey GetDeviceLiteWithApiKeyForOrg(System.Guid guid, int orgItemId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfoLiteApiKey, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteWithApiKeyForOrg"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccessWithData();
    /// <summary>
    /// Needs both guid and orgItemId, so they travel together in one anonymous object rather than
    /// as a bare value.
    /// </summary>
    public async Task<DeviceInfoLiteApiKey> GetDeviceLiteWithApiKeyForOrgAsync(System.Guid guid, int orgItemId)
        => (await SendPostRequestAsync<DeviceInfoLiteApiKey, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteWithApiKeyForOrg"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccessWithData();
    // SetDeviceApplications [VOID], [int], [DeviceInfo_App[]]
    public void SetDeviceApplications(int deviceId, DeviceInfo_App[] applications)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceApplications"), new { deviceId = deviceId, applications = applications }, true)).EnsureSuccess();
    /// <summary>
    /// The applications array goes into the body unchanged. This method does no null or empty
    /// check, so whatever the caller passes is what the server receives.
    /// </summary>
    public async Task SetDeviceApplicationsAsync(int deviceId, DeviceInfo_App[] applications)
        => (await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceApplications"), new { deviceId = deviceId, applications = applications }, true)).EnsureSuccess();
    // CreateDeviceForApiKey [int], [System.Guid], [int]
    public int CreateDeviceForApiKey(System.Guid guid, int orgItemId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateDeviceForApiKey"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccessWithData();
    /// <summary>
    /// The server returns an int, which EnsureSuccessWithData hands back to the caller. The body
    /// pairs guid with orgItemId, the same shape used by EnsureDeviceForOrg and
    /// GetDeviceLiteWithApiKeyForOrg.
    /// </summary>
    public async Task<int> CreateDeviceForApiKeyAsync(System.Guid guid, int orgItemId)
        => (await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateDeviceForApiKey"), new { guid = guid, orgItemId = orgItemId }, true)).EnsureSuccessWithData();
    // UpdateScreenConnectId [VOID], [System.Guid], [string]
    public void UpdateScreenConnectId(System.Guid guid, string clientId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateScreenConnectId"), new { guid = guid, clientId = clientId }, true)).EnsureSuccess();
    /// <summary>
    /// Sends guid and clientId together. A null clientId is not filtered here and is passed on as
    /// the clientId property.
    /// </summary>
    public async Task UpdateScreenConnectIdAsync(System.Guid guid, string clientId)
        => (await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateScreenConnectId"), new { guid = guid, clientId = clientId }, true)).EnsureSuccess();
    // GetWsusCertificate [string], [System.Guid]
    public string GetWsusCertificate(System.Guid guid)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWsusCertificate"), guid, true)).EnsureSuccessWithData();
    /// <summary>
    /// The guid is posted bare and the reply is read as a string. Any decoding or storage of that
    /// string is left to the caller.
    /// </summary>
    public async Task<string> GetWsusCertificateAsync(System.Guid guid)
        => (await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWsusCertificate"), guid, true)).EnsureSuccessWithData();
    // UpdateDeviceSettingsVeeamO365LastConnectResult [VOID], [System.Guid], [bool], [string]
    public void UpdateDeviceSettingsVeeamO365LastConnectResult(System.Guid guid, bool result, string message)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsVeeamO365LastConnectResult"), new { guid = guid, result = result, message = message }, true)).EnsureSuccess();
    /// <summary>
    /// Carries a bool result and a free-text message along with the device guid. Only EnsureSuccess
    /// is applied, because the endpoint returns no data.
    /// </summary>
    public async Task UpdateDeviceSettingsVeeamO365LastConnectResultAsync(System.Guid guid, bool result, string message)
        => (await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsVeeamO365LastConnectResult"), new { guid = guid, result = result, message = message }, true)).EnsureSuccess();
    // GetDeviceOrgItemId [NULLABLE int], [System.Guid]
    public int? GetDeviceOrgItemId(System.Guid deviceGuid)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceOrgItemId"), deviceGuid, true)).EnsureSuccessWithData();
    /// <summary>
    /// The response type parameter is int?, so the data handed back through EnsureSuccessWithData
    /// can be an int or no value. Callers of both this and the blocking form have to handle the
    /// null case.
    /// </summary>
    public async Task<int?> GetDeviceOrgItemIdAsync(System.Guid deviceGuid)
        => (await SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceOrgItemId"), deviceGuid, true)).EnsureSuccessWithData();
    // GetDeviceDefenderStats [DeviceDefenderStats], [int]
    public DeviceDefenderStats GetDeviceDefenderStats(int deviceId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceDefenderStats, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderStats"), deviceId, true)).EnsureSuccessWithData();
    /// <summary>
    /// The deviceId is posted bare and the reply is typed as DeviceDefenderStats. The two methods
    /// below follow the same pattern but return arrays instead of a single object.
    /// </summary>
    public async Task<DeviceDefenderStats> GetDeviceDefenderStatsAsync(int deviceId)
        => (await SendPostRequestAsync<DeviceDefenderStats, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderStats"), deviceId, true)).EnsureSuccessWithData();
    // GetDeviceDefenderRecommendations [DeviceDefenderRecommendation[]], [int]
    public DeviceDefenderRecommendation[] GetDeviceDefenderRecommendations(int deviceId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceDefenderRecommendation[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderRecommendations"), deviceId, true)).EnsureSuccessWithData();
    /// <summary>
    /// Returns an array of DeviceDefenderRecommendation from a bare deviceId body. Any length
    /// checks on the result are left to the caller.
    /// </summary>
    public async Task<DeviceDefenderRecommendation[]> GetDeviceDefenderRecommendationsAsync(int deviceId)
        => (await SendPostRequestAsync<DeviceDefenderRecommendation[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderRecommendations"), deviceId, true)).EnsureSuccessWithData();
    // GetDeviceDefenderVulnerabilities [DeviceDefenderVulnerability[]], [int]
    public DeviceDefenderVulnerability[] GetDeviceDefenderVulnerabilities(int deviceId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceDefenderVulnerability[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderVulnerabilities"), deviceId, true)).EnsureSuccessWithData();
    /// <summary>
    /// Same shape as the recommendations call, only with a different address and element type.
    /// </summary>
    public async Task<DeviceDefenderVulnerability[]> GetDeviceDefenderVulnerabilitiesAsync(int deviceId)
        => (await SendPostRequestAsync<DeviceDefenderVulnerability[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDefenderVulnerabilities"), deviceId, true)).EnsureSuccessWithData();
    // GetDeviceDexEvents [PagedData<DeviceDexEvent>], [int], [System.DateTime], [System.DateTime], [string], [string], [string], [int], [int]
    public PagedData<DeviceDexEvent> GetDeviceDexEvents(int deviceId, System.DateTime dateStart, System.DateTime dateEnd, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<DeviceDexEvent>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexEvents"), new { deviceId = deviceId, dateStart = dateStart, dateEnd = dateEnd, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }, true)).EnsureSuccessWithData();
    /// <summary>
    /// All eight arguments go into one object. dateStart and dateEnd are not ordered or checked
    /// here, and startRow with maximumRows select the page the server returns inside PagedData. The
    /// filter and sort strings are passed through as given, null included.
    /// </summary>
    public async Task<PagedData<DeviceDexEvent>> GetDeviceDexEventsAsync(int deviceId, System.DateTime dateStart, System.DateTime dateEnd, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        => (await SendPostRequestAsync<PagedData<DeviceDexEvent>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexEvents"), new { deviceId = deviceId, dateStart = dateStart, dateEnd = dateEnd, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }, true)).EnsureSuccessWithData();
    // GetDeviceDexSummary [DeviceDexSummary], [int], [System.DateTime], [System.DateTime]
    public DeviceDexSummary GetDeviceDexSummary(int deviceId, System.DateTime dateStart, System.DateTime dateEnd)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceDexSummary, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexSummary"), new { deviceId = deviceId, dateStart = dateStart, dateEnd = dateEnd }, true)).EnsureSuccessWithData();
    /// <summary>
    /// Posts the device and date range without checking them. The blocking GetDeviceStats that
    /// follows has no Async partner here, so a caller on an async path would block on RunSync.
    /// </summary>
    public async Task<DeviceDexSummary> GetDeviceDexSummaryAsync(int deviceId, System.DateTime dateStart, System.DateTime dateEnd)
        => (await SendPostRequestAsync<DeviceDexSummary, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDexSummary"), new { deviceId = deviceId, dateStart = dateStart, dateEnd = dateEnd }, true)).EnsureSuccessWithData();
    // GetDeviceStats [DeviceStatsRollup], [int]
    public DeviceStatsRollup GetDeviceStats(int deviceId)
        => AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceStatsRollup, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceStats"), deviceId, true)).EnsureSuccessWithData();
}
#pragma warning restore CS1591
