/*
 * Exposes Windows agent operations on device app groups, app block lists, unmanaged devices, login
 * history and single-device lookups as HTTP POST calls to paths under esWindowsAgent. Each method
 * builds its endpoint URI with EnviromentHelper.GetUri, posts either one argument or an anonymous
 * object as the body, and then checks the result's IsSuccess flag. On failure it throws the
 * exception the result supplies through GetException. On success it returns Data, or returns
 * nothing when the call uses the untyped SendPostRequestAsync. Blocking forms wrap the same
 * request in AsyncHelpers.RunSync, and Async forms await it with the identical path and payload,
 * so each pair must be changed together.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.DNS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// Posts a new empty object because the endpoint takes no input, and returns Data without a
        /// null check, so callers should handle whatever array the server sends, including an empty
        /// one.
        /// </summary>
        public async Task<DeviceAppGroupInfo[]> GetDeviceAppGroupsAsync()
        {
            var raw = await SendPostRequestAsync<DeviceAppGroupInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAppGroups"), new object());
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// The bare id is the entire request body rather than a named field, so the server receives
        /// a single number.
        /// </summary>
        public DeviceAppGroupInfo GetDeviceAppGroup(int id)
        {
            // RunSync lets this method return the group directly instead of a Task; the lambda
            // issues the same request that GetDeviceAppGroupAsync awaits.
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceAppGroupInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAppGroup"), id));
            // Checking IsSuccess before touching Data means a failed call never hands back Data;
            // it surfaces as the exception built by the result.
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<DeviceAppGroupInfo> GetDeviceAppGroupAsync(int id)
        {
            var raw = await SendPostRequestAsync<DeviceAppGroupInfo, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAppGroup"), id);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Returns the int that the server sends back as Data for the created group; the whole info
        /// object is posted unchanged as the body.
        /// </summary>
        public int CreateDeviceAppGroup(DeviceAppGroupInfo info)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateDeviceAppGroup"), info));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<int> CreateDeviceAppGroupAsync(DeviceAppGroupInfo info)
        {
            var raw = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateDeviceAppGroup"), info);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Uses the untyped SendPostRequestAsync, so only success is checked and no response body
        /// is read or returned.
        /// </summary>
        public void UpdateDeviceAppGroup(DeviceAppGroupInfo info)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceAppGroup"), info));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task UpdateDeviceAppGroupAsync(DeviceAppGroupInfo info)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceAppGroup"), info);
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Like GetDeviceAppGroup, the id alone forms the body; a failure throws, and success
        /// returns with no value.
        /// </summary>
        public void DeleteDeviceAppGroup(int id)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceAppGroup"), id));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task DeleteDeviceAppGroupAsync(int id)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceAppGroup"), id);
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// The anonymous object's property names are taken from the parameter names, so the server
        /// receives fields named groupId and appNames; renaming either parameter changes the
        /// request shape and the endpoint would no longer bind it unless the server changes too.
        /// </summary>
        public void AddAppsToDeviceAppGroup(int groupId, string[] appNames)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddAppsToDeviceAppGroup"), new { groupId, appNames }));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Sends the same groupId and appNames body as the blocking form, so the two stay
        /// interchangeable.
        /// </summary>
        public async Task AddAppsToDeviceAppGroupAsync(int groupId, string[] appNames)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddAppsToDeviceAppGroup"), new { groupId, appNames });
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Mirrors AddAppsToDeviceAppGroup with the same groupId and appNames body shape, differing
        /// only in the endpoint path.
        /// </summary>
        public void RemoveAppsFromDeviceAppGroup(int groupId, string[] appNames)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemoveAppsFromDeviceAppGroup"), new { groupId, appNames }));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task RemoveAppsFromDeviceAppGroupAsync(int groupId, string[] appNames)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemoveAppsFromDeviceAppGroup"), new { groupId, appNames });
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Sends the name array itself as the body, not wrapped in an object, and returns a
        /// dictionary keyed by string with one DeviceAppGroupAppInfo per key as decoded from the
        /// response.
        /// </summary>
        public Dictionary<string, DeviceAppGroupAppInfo> GetDeviceAppGroupMembershipByAppNames(string[] appNames)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<string, DeviceAppGroupAppInfo>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAppGroupMembershipByAppNames"), appNames));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<Dictionary<string, DeviceAppGroupAppInfo>> GetDeviceAppGroupMembershipByAppNamesAsync(string[] appNames)
        {
            var raw = await SendPostRequestAsync<Dictionary<string, DeviceAppGroupAppInfo>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAppGroupMembershipByAppNames"), appNames);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Posts only orgItemId and returns the server's boolean; although false is also a bool's
        /// default, a failed call throws rather than producing false.
        /// </summary>
        public bool AnyRemoteAdDevice(int orgItemId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/AnyRemoteAdDevice"), orgItemId));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<bool> AnyRemoteAdDeviceAsync(int orgItemId)
        {
            var raw = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/AnyRemoteAdDevice"), orgItemId);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Same request shape as AnyRemoteAdDevice, a single orgItemId, but a separate endpoint
        /// path with its own boolean answer.
        /// </summary>
        public bool CheckDevicesAccess(int orgItemId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckDevicesAccess"), orgItemId));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<bool> CheckDevicesAccessAsync(int orgItemId)
        {
            var raw = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/CheckDevicesAccess"), orgItemId);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// The Guid is posted as the sole body value; the response is read as an array of
        /// DeviceActiveUsersHistoryItem.
        /// </summary>
        public DeviceActiveUsersHistoryItem[] GetLoginHistoryByLocalUserId(Guid localUserId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceActiveUsersHistoryItem[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetLoginHistoryByLocalUserId"), localUserId));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<DeviceActiveUsersHistoryItem[]> GetLoginHistoryByLocalUserIdAsync(Guid localUserId)
        {
            var raw = await SendPostRequestAsync<DeviceActiveUsersHistoryItem[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetLoginHistoryByLocalUserId"), localUserId);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// The filter object is posted whole, so every paging and filter field it carries reaches
        /// the server without being checked or altered here.
        /// </summary>
        public UnmanagedDevicesPaged GetUnmanagedDevices(UnmanagedDevicesFilterPaged filter)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<UnmanagedDevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetUnmanagedDevices"), filter));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<UnmanagedDevicesPaged> GetUnmanagedDevicesAsync(UnmanagedDevicesFilterPaged filter)
        {
            var raw = await SendPostRequestAsync<UnmanagedDevicesPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetUnmanagedDevices"), filter);
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Body fields orgItemId and devicesIds are named from the parameters; device ids travel as
        /// strings here, unlike the int deviceId taken by RunWindowsDiskCleanup and
        /// RunWingetUpdates.
        /// </summary>
        public void DeleteUnmanagedDevices(int orgItemId, string[] devicesIds)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteUnmanagedDevices"), new { orgItemId, devicesIds }));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task DeleteUnmanagedDevicesAsync(int orgItemId, string[] devicesIds)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteUnmanagedDevices"), new { orgItemId, devicesIds });
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Posts the bare deviceId; only the success flag of the response is checked and no result
        /// is read.
        /// </summary>
        public void RunWindowsDiskCleanup(int deviceId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RunWindowsDiskCleanup"), deviceId));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task RunWindowsDiskCleanupAsync(int deviceId)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RunWindowsDiskCleanup"), deviceId);
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Same pattern as RunWindowsDiskCleanup, a bare int deviceId posted to its own path, with
        /// success checked and nothing returned.
        /// </summary>
        public void RunWingetUpdates(int deviceId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RunWingetUpdates"), deviceId));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task RunWingetUpdatesAsync(int deviceId)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RunWingetUpdates"), deviceId);
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// orgItemId is nullable and is placed in the body unchanged, so a null value is not
        /// filtered or replaced here; applicationIds is an int array, unlike the string names used
        /// for app groups.
        /// </summary>
        public void AddApplicationsToBlockList(int? orgItemId, int[] applicationIds)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddApplicationsToBlockList"), new { orgItemId, applicationIds }));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task AddApplicationsToBlockListAsync(int? orgItemId, int[] applicationIds)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddApplicationsToBlockList"), new { orgItemId, applicationIds });
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Uses the same orgItemId and applicationIds body as AddApplicationsToBlockList with only
        /// the path changed, so keep the two shapes in step.
        /// </summary>
        public void RemoveApplicationsFromBlockList(int? orgItemId, int[] applicationIds)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemoveApplicationsFromBlockList"), new { orgItemId, applicationIds }));
            if (!raw.IsSuccess) throw raw.GetException();
        }

        public async Task RemoveApplicationsFromBlockListAsync(int? orgItemId, int[] applicationIds)
        {
            var raw = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemoveApplicationsFromBlockList"), new { orgItemId, applicationIds });
            if (!raw.IsSuccess) throw raw.GetException();
        }

        /// <summary>
        /// Both guid and the nullable deleted flag go into one anonymous body, and a null deleted
        /// is passed through rather than given a default here.
        /// </summary>
        public DeviceInfoLite GetDeviceLite(Guid guid, bool? deleted)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfoLite, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLite"), new { guid, deleted }));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<DeviceInfoLite> GetDeviceLiteAsync(Guid guid, bool? deleted)
        {
            var raw = await SendPostRequestAsync<DeviceInfoLite, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLite"), new { guid, deleted });
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Same guid lookup as GetDeviceLite, but the body pairs guid with orgItemId and posts to a
        /// separate path.
        /// </summary>
        public DeviceInfoLite GetDeviceLiteForOrg(Guid guid, int orgItemId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceInfoLite, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteForOrg"), new { guid, orgItemId }));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        public async Task<DeviceInfoLite> GetDeviceLiteForOrgAsync(Guid guid, int orgItemId)
        {
            var raw = await SendPostRequestAsync<DeviceInfoLite, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLiteForOrg"), new { guid, orgItemId });
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }

        /// <summary>
        /// Posts the same guid and orgItemId body as GetDeviceLiteForOrg and returns the server's
        /// boolean, blocking through RunSync.
        /// </summary>
        public bool IsDeviceDeletedInOrg(Guid guid, int orgItemId)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceDeletedInOrg"), new { guid, orgItemId }));
            if (!raw.IsSuccess) throw raw.GetException();
            return raw.Data;
        }
    }

}
