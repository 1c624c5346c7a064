/*
 * Exposes device and agent operations of a remote enterprise server as client calls, each offered
 * once as a synchronous method and once as a Task-returning method that post to the same relative
 * route. Every method builds its route with EnviromentHelper.GetUri, posts its arguments through
 * the inherited SendPostRequestAsync, and then either returns the response's Data or throws the
 * exception the response supplies. The synchronous variants wrap the identical request in
 * AsyncHelpers.RunSync, so both members of a pair must keep the same route string and payload
 * shape. The methods read no fields and do not call one another, so they can be called in any
 * order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// The whole orgItemIds array is posted as the request body itself rather than wrapped in a
        /// named field, and the OrgEntities array comes straight from the response Data.
        /// </summary>
        public OrgEntities[] GetAllOrgDevices(int[] orgItemIds)
        {
            // RunSync wraps the same request the async twin awaits, so this method returns only
            // once the response is available; the route string must match the one in
            // GetAllOrgDevicesAsync, or the two variants would reach different endpoints.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrgEntities[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAllOrgDevices"), orgItemIds));
            // A failed response becomes the exception the response itself provides, so a caller
            // never receives the Data of an unsuccessful call.
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<OrgEntities[]> GetAllOrgDevicesAsync(int[] orgItemIds)
        {
            // The request is awaited here, so the success check and any thrown exception surface
            // through the returned task rather than at the call site.
            var response = await SendPostRequestAsync<OrgEntities[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAllOrgDevices"), orgItemIds);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public string GetDownloadAgentUrl()
        {
            // An empty anonymous object is posted as the body, so the request carries no
            // arguments; the URL string is read from the response Data.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDownloadAgentUrl"), new { }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<string> GetDownloadAgentUrlAsync()
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDownloadAgentUrl"), new { });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public DeviceInfoBase GetDevice(Guid guid, bool withInfo, int? orgItemId = null)
        {
            // The anonymous object takes its property names from the parameters, so renaming guid,
            // withInfo or orgItemId changes the field names that are sent. orgItemId defaults to
            // null and stays in the object even when null.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfoBase, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevice"), new { guid, withInfo, orgItemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DeviceInfoBase> GetDeviceAsync(Guid guid, bool withInfo, int? orgItemId = null)
        {
            // Keep this field list identical to the synchronous GetDevice above, since both
            // variants post to the same route.
            var response = await SendPostRequestAsync<DeviceInfoBase, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevice"), new { guid, withInfo, orgItemId });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// accountId goes out as a bare integer body, unlike GetDeviceById, which wraps its id in
        /// an object.
        /// </summary>
        public DeviceInfo[] GetDevicesByAccountId(int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesByAccountId"), accountId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DeviceInfo[]> GetDevicesByAccountIdAsync(int accountId)
        {
            var response = await SendPostRequestAsync<DeviceInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesByAccountId"), accountId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// For example, GetDeviceById(5, true) posts an object with id 5 and withInfo true to the
        /// GetDeviceById route and returns the single DeviceInfo from the response.
        /// </summary>
        public DeviceInfo GetDeviceById(int id, bool withInfo)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceById"), new { id, withInfo }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DeviceInfo> GetDeviceByIdAsync(int id, bool withInfo)
        {
            var response = await SendPostRequestAsync<DeviceInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceById"), new { id, withInfo });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public DevicesPaged GetDevicesPaged(int itemId, string filterColumns, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, int? settingId, bool withInfo = true)
        {
            // All ten arguments travel in one anonymous object under their parameter names;
            // withInfo defaults to true and settingId may be null. The paging and filter values
            // are passed through unchanged, with no check here on startRow or maximumRows.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesPaged"), new { itemId, filterColumns, filterValue, sortColumn, startRow, maximumRows, deleted, organizationLocationId, settingId, withInfo }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DevicesPaged> GetDevicesPagedAsync(int itemId, string filterColumns, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, int? settingId, bool withInfo = true)
        {
            // The async variant must list the same ten fields in the same names, or the two
            // versions would send different requests to one route.
            var response = await SendPostRequestAsync<DevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesPaged"), new { itemId, filterColumns, filterValue, sortColumn, startRow, maximumRows, deleted, organizationLocationId, settingId, withInfo });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// deviceUserGuid is posted as a bare Guid rather than inside an object.
        /// </summary>
        public DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceUserInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUser"), deviceUserGuid));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DeviceUserInfo> GetDeviceUserAsync(Guid deviceUserGuid)
        {
            var response = await SendPostRequestAsync<DeviceUserInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUser"), deviceUserGuid);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// deviceId and itemId are sent together as fields of one object, and an array of
        /// DeviceUserInfo comes back.
        /// </summary>
        public DeviceUserInfo[] GetDeviceUsers(int deviceId, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceUserInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUsers"), new { deviceId, itemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<DeviceUserInfo[]> GetDeviceUsersAsync(int deviceId, int itemId)
        {
            var response = await SendPostRequestAsync<DeviceUserInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUsers"), new { deviceId, itemId });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
        {
            // Registration sends all ten values as named fields, including the nullable settingId,
            // and returns the integer Data unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RegisterDevice"), new { userGuid, deviceGuid, deviceType, userName, deviceName, itemId, accountId, needAzureIoT, firstHeartbeat, settingId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<int> RegisterDeviceAsync(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/RegisterDevice"), new { userGuid, deviceGuid, deviceType, userName, deviceName, itemId, accountId, needAzureIoT, firstHeartbeat, settingId });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public int UpdateLastHeartbeat(Guid deviceGuid)
        {
            // Posts the device Guid as a bare body and returns the integer Data as given.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateLastHeartbeat"), deviceGuid));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<int> UpdateLastHeartbeatAsync(Guid deviceGuid)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/UpdateLastHeartbeat"), deviceGuid);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// userGuid and orgItemId are nullable and travel as fields of one object even when null;
        /// unlike UpdateLastHeartbeat, this route receives a wrapped object, not a bare Guid.
        /// </summary>
        public int LightHeartbeat(Guid deviceGuid, Guid? userGuid, int? orgItemId = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/LightHeartbeat"), new { deviceGuid, userGuid, orgItemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<int> LightHeartbeatAsync(Guid deviceGuid, Guid? userGuid, int? orgItemId = null)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/LightHeartbeat"), new { deviceGuid, userGuid, orgItemId });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Uses the post overload without type arguments and reads no Data, so the method either
        /// returns normally on success or throws. setLocationByUser defaults to true, and
        /// organizationLocationId may be null.
        /// </summary>
        public void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser = true)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceOrgLocationById"), new { deviceId, organizationLocationId, setLocationByUser }));
            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task UpdateDeviceOrgLocationByIdAsync(int deviceId, int? organizationLocationId, bool setLocationByUser = true)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceOrgLocationById"), new { deviceId, organizationLocationId, setLocationByUser });
            if (!response.IsSuccess) throw response.GetException();
        }

        public void UpdateDeviceDisableIpBasedLocation(int deviceId, bool disableIpBasedLocation)
        {
            // Same pattern as the location update: no result is read, and only the success check
            // decides between returning and throwing.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceDisableIpBasedLocation"), new { deviceId, disableIpBasedLocation }));
            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task UpdateDeviceDisableIpBasedLocationAsync(int deviceId, bool disableIpBasedLocation)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceDisableIpBasedLocation"), new { deviceId, disableIpBasedLocation });
            if (!response.IsSuccess) throw response.GetException();
        }

        public bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey)
        {
            // The boolean comes from the response Data: a false answer returns normally, and only
            // an unsuccessful response throws, so callers must test the value rather than rely on
            // an exception.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckLoginGuidApiKeyAccess"), new { login, deviceGuid, apiKey }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<bool> CheckLoginGuidApiKeyAccessAsync(string login, Guid deviceGuid, string apiKey)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckLoginGuidApiKeyAccess"), new { login, deviceGuid, apiKey });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public void SetUserlessRegistred(int deviceId)
        {
            // Uses the overload with a single type argument, posts deviceId as a bare integer body
            // and returns nothing, so success is signalled only by the absence of an exception.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/SetUserlessRegistred"), deviceId));
            if (!response.IsSuccess) throw response.GetException();
        }

        public async Task SetUserlessRegistredAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esWindowsAgent/SetUserlessRegistred"), deviceId);
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Same check as CheckLoginGuidApiKeyAccess, but without the login field in the posted
        /// object.
        /// </summary>
        public bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckGuidApiKeyAccess"), new { deviceGuid, apiKey }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public async Task<bool> CheckGuidApiKeyAccessAsync(Guid deviceGuid, string apiKey)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckGuidApiKeyAccess"), new { deviceGuid, apiKey });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public int? CheckGuidApiKeyAccessAndGetOrgItemId(Guid deviceGuid, string apiKey)
        {
            // The nullable int Data is returned as given, so a null result reaches the caller as
            // null rather than as an exception; only an unsuccessful response throws.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckGuidApiKeyAccessAndGetOrgItemId"), new { deviceGuid, apiKey }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Keep the route and field names identical to the synchronous method above, since both
        /// post the same object to the same endpoint.
        /// </summary>
        public async Task<int?> CheckGuidApiKeyAccessAndGetOrgItemIdAsync(Guid deviceGuid, string apiKey)
        {
            var response = await SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckGuidApiKeyAccessAndGetOrgItemId"), new { deviceGuid, apiKey });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
