/*
 * Wraps server operations under the esWindowsAgent route. Each one sends a POST request built from
 * an EnviromentHelper.GetUri path and an argument payload through SendPostRequestAsync, then
 * checks the response's IsSuccess flag. A failed response is turned into an exception by
 * GetException and thrown. A successful response gives back its Data, or nothing for the untyped
 * calls. Most operations come as a pair: the async method awaits the request, and the blocking
 * method passes the same request to AsyncHelpers.RunSync, so both share one route and payload
 * shape and must be changed together. Arguments go over the wire either bare, as a single value,
 * or wrapped in an anonymous object whose member names come from the parameter names.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent
    {
        /// <summary>
        /// Posts deviceId and accountId together as one anonymous object. It returns the edit model
        /// only after the success check, so a caller never gets Data from a failed response.
        /// </summary>
        public async Task<RemoteAdUserEditModel> GetRemoteAdUserEditModelAsync(int deviceId, int accountId)
        {
            // The first type argument is the expected Data type. The second is object because an
            // anonymous payload has no type name that could be written here.
            var response = await SendPostRequestAsync<RemoteAdUserEditModel, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUserEditModel"),
                new { deviceId, accountId });
            
            // Any unsuccessful response ends in an exception instead of a return value. Callers
            // therefore handle failure with try/catch, not by checking for a null result.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Blocking twin of UnmapRemoteAdUsersAsync. RunSync hands back the finished response
        /// rather than a task, so this method has either succeeded or thrown by the time it
        /// returns.
        /// </summary>
        public void UnmapRemoteAdUsers(int deviceId, int remoteUserId)
        {
            // The payload members are named deviceId and remoteUserId after the parameters, so
            // renaming either parameter changes the names the request carries.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UnmapRemoteAdUsers"),
                new { deviceId, remoteUserId }));
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Uses the untyped SendPostRequestAsync overload: only success or failure matters, and no
        /// Data is read.
        /// </summary>
        public async Task UnmapRemoteAdUsersAsync(int deviceId, int remoteUserId)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UnmapRemoteAdUsers"),
                new { deviceId, remoteUserId });
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Sends the whole DeviceSettings object next to deviceId in one anonymous payload, so
        /// every field of settings travels in this single request.
        /// </summary>
        public void SetDeviceSettings(int deviceId, DeviceSettings settings)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SetDeviceSettings"),
                new { deviceId, settings }));
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async form of SetDeviceSettings; its route and payload shape must stay identical to the
        /// blocking version.
        /// </summary>
        public async Task SetDeviceSettingsAsync(int deviceId, DeviceSettings settings)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SetDeviceSettings"),
                new { deviceId, settings });
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Unlike the calls above, deviceId is posted bare as the whole payload instead of being
        /// wrapped in an object with a deviceId member.
        /// </summary>
        public DeviceSettings GetDeviceSettingsWithPolicies(int deviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsWithPolicies"),
                deviceId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }


        /// <summary>
        /// Async twin of GetDeviceSettingsWithPolicies, with the same bare deviceId payload and the
        /// same DeviceSettings result.
        /// </summary>
        public async Task<DeviceSettings> GetDeviceSettingsWithPoliciesAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsWithPolicies"),
                deviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Same bare-int payload and DeviceSettings result as GetDeviceSettingsWithPolicies. In
        /// this code the only difference is the route name, so choosing the wrong method silently
        /// calls the other endpoint.
        /// </summary>
        public DeviceSettings GetDeviceSettings(int deviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettings"),
                deviceId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async form of GetDeviceSettings, awaiting the request instead of blocking on it.
        /// </summary>
        public async Task<DeviceSettings> GetDeviceSettingsAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettings"),
                deviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Fetches a BackupReportPolicy for one device, with deviceId sent bare as the payload.
        /// </summary>
        public BackupReportPolicy GetDeviceBackupReportPolicy(int deviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BackupReportPolicy, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupReportPolicy"),
                deviceId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceBackupReportPolicy with the same route and bare deviceId payload.
        /// </summary>
        public async Task<BackupReportPolicy> GetDeviceBackupReportPolicyAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<BackupReportPolicy, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupReportPolicy"),
                deviceId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Keyed by a Guid rather than an int device id. It sends the outcome flag and its message
        /// together as guid, result and message members.
        /// </summary>
        public void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsAdLastLoginResult"),
                new { guid, result, message }));
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async form of the AD last-login update, with the identical three-member payload.
        /// </summary>
        public async Task UpdateDeviceSettingsAdLastLoginResultAsync(Guid guid, bool result, string message)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsAdLastLoginResult"),
                new { guid, result, message });
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Same payload shape as UpdateDeviceSettingsAdLastLoginResult (guid, result, message) and
        /// differs only in route. The two can be mixed up without any compile error.
        /// </summary>
        public void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsVeeamLastConnectResult"),
                new { guid, result, message }));
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async twin of the Veeam last-connect update.
        /// </summary>
        public async Task UpdateDeviceSettingsVeeamLastConnectResultAsync(Guid guid, bool result, string message)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceSettingsVeeamLastConnectResult"),
                new { guid, result, message });
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Looks up settings by Guid, sending the Guid bare. GetDeviceSettings uses an int id, so
        /// callers holding only a Guid use this variant.
        /// </summary>
        public DeviceSettings GetDeviceSettingsByGuid(Guid guid)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsByGuid"),
                guid));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async form of GetDeviceSettingsByGuid with the same bare Guid payload.
        /// </summary>
        public async Task<DeviceSettings> GetDeviceSettingsByGuidAsync(Guid guid)
        {
            var response = await SendPostRequestAsync<DeviceSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceSettingsByGuid"),
                guid);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Fire-and-check call: deviceId is posted bare, nothing is returned, and only a failure
        /// produces an observable effect, by throwing.
        /// </summary>
        public void ResetVeeamCheckpoint(int deviceId)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/ResetVeeamCheckpoint"),
                deviceId));
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async twin of ResetVeeamCheckpoint.
        /// </summary>
        public async Task ResetVeeamCheckpointAsync(int deviceId)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/ResetVeeamCheckpoint"),
                deviceId);
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Posts deviceId bare to the ForceVeeamSync route. Like the reset call, it returns nothing
        /// and throws on failure.
        /// </summary>
        public void ForceVeeamSync(int deviceId)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/ForceVeeamSync"),
                deviceId));
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async twin of ForceVeeamSync.
        /// </summary>
        public async Task ForceVeeamSyncAsync(int deviceId)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/ForceVeeamSync"),
                deviceId);
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Pushes a BackupPackage for the device identified by deviceGuid. Both travel in one
        /// anonymous payload with members deviceGuid and package.
        /// </summary>
        public void SyncBackups(Guid deviceGuid, BackupPackage package)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SyncBackups"),
                new { deviceGuid, package }));
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async twin of SyncBackups; keep the member names aligned with the blocking version.
        /// </summary>
        public async Task SyncBackupsAsync(Guid deviceGuid, BackupPackage package)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SyncBackups"),
                new { deviceGuid, package });
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Same payload shape as SyncBackups, but with a VeeamO365Package, written out by full name
        /// here, and its own route.
        /// </summary>
        public void SyncVeeamO365Backups(Guid deviceGuid, EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365Package package)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SyncVeeamO365Backups"),
                new { deviceGuid, package }));
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Async twin of SyncVeeamO365Backups.
        /// </summary>
        public async Task SyncVeeamO365BackupsAsync(Guid deviceGuid, EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365Package package)
        {
            var resp = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SyncVeeamO365Backups"),
                new { deviceGuid, package });
            
            if (!resp.IsSuccess)
            {
                throw resp.GetException();
            }
        }

        /// <summary>
        /// Reads a BackupTimeMark for the device, sending deviceGuid bare rather than wrapped.
        /// </summary>
        public BackupTimeMark GetBackupTimeMark(Guid deviceGuid)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BackupTimeMark, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupTimeMark"),
                deviceGuid));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async form of GetBackupTimeMark.
        /// </summary>
        public async Task<BackupTimeMark> GetBackupTimeMarkAsync(Guid deviceGuid)
        {
            var response = await SendPostRequestAsync<BackupTimeMark, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupTimeMark"),
                deviceGuid);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Takes no arguments but still posts an empty anonymous object as the payload, keeping the
        /// same POST shape as every other call.
        /// </summary>
        public EnterpriseServer.Base.Users.UserInfo[] GetDeviceBackupUsers()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EnterpriseServer.Base.Users.UserInfo[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupUsers"),
                new { }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceBackupUsers, also posting an empty object.
        /// </summary>
        public async Task<EnterpriseServer.Base.Users.UserInfo[]> GetDeviceBackupUsersAsync()
        {
            var response = await SendPostRequestAsync<EnterpriseServer.Base.Users.UserInfo[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupUsers"),
                new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The nullable userId is posted bare, so a null userId becomes the whole payload. The
        /// result arrives as an untyped DataTable, and callers read its columns by name.
        /// </summary>
        public System.Data.DataTable GetDeviceBackupMetrics(int? userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Data.DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupMetrics"),
                userId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceBackupMetrics with the same bare nullable payload.
        /// </summary>
        public async Task<System.Data.DataTable> GetDeviceBackupMetricsAsync(int? userId)
        {
            var response = await SendPostRequestAsync<System.Data.DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupMetrics"),
                userId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Wraps the nullable userId and the metric selector in one object. A null userId is still
        /// sent as a member, not left out.
        /// </summary>
        public System.Data.DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Data.DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupMetricDetails"),
                new { userId, metric }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceBackupMetricDetails.
        /// </summary>
        public async Task<System.Data.DataTable> GetDeviceBackupMetricDetailsAsync(int? userId, BackupReportMetric metric)
        {
            var response = await SendPostRequestAsync<System.Data.DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetDeviceBackupMetricDetails"),
                new { userId, metric });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Sends userId and date together as one payload and returns the BackupReportPolicy the
        /// server gives back for that pair.
        /// </summary>
        public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BackupReportPolicy, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportPolicyByDate"),
                new { userId, date }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetBackupReportPolicyByDate with the same userId and date payload.
        /// </summary>
        public async Task<BackupReportPolicy> GetBackupReportPolicyByDateAsync(int? userId, DateTime date)
        {
            var response = await SendPostRequestAsync<BackupReportPolicy, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportPolicyByDate"),
                new { userId, date });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The result type is DateTime?, so a successful call can still return null. Callers must
        /// handle a missing date separately from a failure, which throws.
        /// </summary>
        public DateTime? GetLatestDeviceBackupReportDate()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DateTime?, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetLatestDeviceBackupReportDate"),
                new { }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
