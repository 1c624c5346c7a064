/*
 * Forwards each Windows-agent operation as a POST to a matching "esWindowsAgent/..." endpoint and
 * hands back the reply. Each operation comes in two forms. The blocking form wraps the send in
 * AsyncHelpers.RunSync and waits on the caller's thread. The awaitable form awaits the same send
 * directly. Both forms then check IsSuccess and either throw the exception carried by the response
 * or return its Data. Arguments are packed into anonymous objects whose property names are the
 * parameter names, except where a bare value or a whole model is the body.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using System;
using System.Data;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.Base.BaseProxy.Base;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        
        /// <summary>
        /// Blocking form: RunSync runs the lambda's task and holds the calling thread until the
        /// response arrives. deviceId, objectId and item are sent as properties of one anonymous
        /// object, so renaming a parameter also renames the property sent.
        /// </summary>
        public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLastBackupReportObjectHistoryItem"), new { deviceId, objectId, item }, true);
            });

            // A failed response is not returned to the caller but turned into the exception it
            // carries, so the method returns normally only on success.
            if (!response.IsSuccess)
                throw response.GetException();
        }
        
        /// <summary>
        /// Awaitable twin of the blocking method above: same endpoint, same payload shape and same
        /// failure check, so a change to one should be mirrored in the other.
        /// </summary>
        public async Task SetLastBackupReportObjectHistoryItemAsync(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLastBackupReportObjectHistoryItem"), new { deviceId, objectId, item }, true);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        
        /// <summary>
        /// Fetches one page of session rows for a report. pageIndex and pageSize are passed through
        /// untouched, so their range and starting index are whatever the endpoint expects, with no
        /// checks here.
        /// </summary>
        public PagedData<VeeamO365ReportObjectSessionRow> GetVeeamO365ReportObjectSessions(int pageIndex, int pageSize, int reportId)
        {
            // The generic arguments are spelled out because the anonymous payload is sent as
            // object, while the response type names the paged row data that Data will hold.
            var response = AsyncHelpers.RunSync<ApiResponse<PagedData<VeeamO365ReportObjectSessionRow>>>(() =>
            {
                return SendPostRequestAsync<PagedData<VeeamO365ReportObjectSessionRow>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ReportObjectSessions"), new
                {
                    pageIndex,
                    pageSize,
                    reportId
                }, true);
            });

            // On failure the exception from the response propagates before Data is read, so the
            // return below is reached only on success.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Same request as the blocking paging method, awaited instead of waited on, so it does not
        /// hold the calling thread during the round trip.
        /// </summary>
        public async Task<PagedData<VeeamO365ReportObjectSessionRow>> GetVeeamO365ReportObjectSessionsAsync(int pageIndex, int pageSize, int reportId)
        {
            var response = await SendPostRequestAsync<PagedData<VeeamO365ReportObjectSessionRow>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ReportObjectSessions"), new
            {
                pageIndex,
                pageSize,
                reportId
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Sends the archived flag for one object, identified by the pair deviceId and veeamId.
        /// veeamId is not checked for null or empty before sending.
        /// </summary>
        public void SetVeeamO365ObjectArchived(int deviceId, string veeamId, bool archived)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetVeeamO365ObjectArchived"), new
                {
                    deviceId, veeamId, archived
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }
        
        /// <summary>
        /// Awaitable form of the archive call; on failure it throws from the returned task rather
        /// than on the calling thread's stack directly.
        /// </summary>
        public async Task SetVeeamO365ObjectArchivedAsync(int deviceId, string veeamId, bool archived)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetVeeamO365ObjectArchived"), new
            {
                deviceId, veeamId, archived
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        
        /// <summary>
        /// Reads the edit model for the object named by deviceId and veeamId. Its counterpart below
        /// sends a whole model back, so the two are used as a read-then-write pair.
        /// </summary>
        public VeeamO365ObjectEditModel GetVeeamO365ObjectEditModel(int deviceId, string veeamId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<VeeamO365ObjectEditModel, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ObjectEditModel"), new
                {
                    deviceId, veeamId
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable read of the edit model, with the same two-field payload as the blocking
        /// version.
        /// </summary>
        public async Task<VeeamO365ObjectEditModel> GetVeeamO365ObjectEditModelAsync(int deviceId, string veeamId)
        {
            var response = await SendPostRequestAsync<VeeamO365ObjectEditModel, object>(EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ObjectEditModel"), new
            {
                deviceId, veeamId
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Unlike most calls here, the model itself is the request body rather than being wrapped
        /// in an anonymous object, so its own properties arrive at the top level of the payload.
        /// </summary>
        public void SetVeeamO365ObjectEditModel(VeeamO365ObjectEditModel model)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetVeeamO365ObjectEditModel"), model, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }
        
        /// <summary>
        /// Same body shape as the blocking write: the model is passed straight through, and a null
        /// model is not rejected here.
        /// </summary>
        public async Task SetVeeamO365ObjectEditModelAsync(VeeamO365ObjectEditModel model)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetVeeamO365ObjectEditModel"), model, true);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        
        /// <summary>
        /// Asks for the remote directory users linked to one organisation user within an item,
        /// sending itemId and orgUserId as named properties.
        /// </summary>
        public RemoteAdUser[] GetOrgUserRemoteUsers(int itemId, int orgUserId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<RemoteAdUser[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrgUserRemoteUsers"), new
                {
                    itemId,
                    orgUserId
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form; the array in Data is returned exactly as the response holds it.
        /// </summary>
        public async Task<RemoteAdUser[]> GetOrgUserRemoteUsersAsync(int itemId, int orgUserId)
        {
            var response = await SendPostRequestAsync<RemoteAdUser[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrgUserRemoteUsers"), new
            {
                itemId,
                orgUserId
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// The report comes back as raw file bytes in Data. directory and file are only forwarded
        /// as strings for the endpoint to use, and the three filtering and grouping values travel
        /// alongside them in the same object.
        /// </summary>
        public byte[] GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId, bool groupByLocation)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesReportFile"), new
                {
                    itemId,
                    packageId,
                    directory,
                    file,
                    excludeDeviceStorage,
                    organizationLocationId,
                    groupByLocation
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form with the identical seven-property payload; property names must stay in
        /// step with the blocking version, since both post to the same endpoint.
        /// </summary>
        public async Task<byte[]> GenerateDevicesReportFileAsync(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId, bool groupByLocation)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesReportFile"), new
            {
                itemId,
                packageId,
                directory,
                file,
                excludeDeviceStorage,
                organizationLocationId,
                groupByLocation
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Uses the same four-property payload (itemId, packageId, directory, file) as the
        /// missing-updates and software reports below. These calls differ only in the endpoint path
        /// they post to.
        /// </summary>
        public byte[] GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateUnknownLocationsDevicesReportFile"), new
                {
                    itemId,
                    packageId,
                    directory,
                    file
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form of the unknown-locations report, returning the file bytes from Data.
        /// </summary>
        public async Task<byte[]> GenerateUnknownLocationsDevicesReportFileAsync(int itemId, int packageId, string directory, string file)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateUnknownLocationsDevicesReportFile"), new
            {
                itemId,
                packageId,
                directory,
                file
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Same payload shape as the unknown-locations report; only the endpoint differs, so a
        /// wrong path here would silently produce a different report.
        /// </summary>
        public byte[] GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateMissingUpdatesReportFile"), new
                {
                    itemId,
                    packageId,
                    directory,
                    file
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form of the missing-updates report, with the same four properties and
        /// byte-array result.
        /// </summary>
        public async Task<byte[]> GenerateMissingUpdatesReportFileAsync(int itemId, int packageId, string directory, string file)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateMissingUpdatesReportFile"), new
            {
                itemId,
                packageId,
                directory,
                file
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Software report request, again with the shared four-property payload and a byte-array
        /// result.
        /// </summary>
        public byte[] GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesSoftwareReportFile"), new
                {
                    itemId,
                    packageId,
                    directory,
                    file
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form of the software report; the failure check runs before Data is returned.
        /// </summary>
        public async Task<byte[]> GenerateDevicesSoftwareReportFileAsync(int itemId, int packageId, string directory, string file)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesSoftwareReportFile"), new
            {
                itemId,
                packageId,
                directory,
                file
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Here itemId is the whole request body rather than a named property, so the payload is a
        /// bare number. Wrapping it in an object would change what the endpoint receives.
        /// </summary>
        public DeviceInfo[] GetAdSyncEnabledDevices(int itemId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<DeviceInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAdSyncEnabledDevices"), itemId, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form, likewise sending the bare itemId as the body.
        /// </summary>
        public async Task<DeviceInfo[]> GetAdSyncEnabledDevicesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<DeviceInfo[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAdSyncEnabledDevices"), itemId, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Reads a device twin, sending the bare deviceId as the body in the same way as the
        /// previous call.
        /// </summary>
        public DeviceTwin GetIoTTwin(int deviceId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<DeviceTwin, object>(EnviromentHelper.GetUri("esWindowsAgent/GetIoTTwin"), deviceId, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable twin read with the same bare-value body.
        /// </summary>
        public async Task<DeviceTwin> GetIoTTwinAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<DeviceTwin, object>(EnviromentHelper.GetUri("esWindowsAgent/GetIoTTwin"), deviceId, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Sends the desired twin properties for one device. The array is forwarded as is, with no
        /// check for null or empty.
        /// </summary>
        public void UpdateIoTDesiredProperies(int deviceId, TwinProperty[] desiredProperties)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateIoTDesiredProperies"), new
                {
                    deviceId,
                    desiredProperties
                }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }
        
        /// <summary>
        /// Awaitable form of the desired-properties update, posting the same two named properties.
        /// </summary>
        public async Task UpdateIoTDesiredProperiesAsync(int deviceId, TwinProperty[] desiredProperties)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateIoTDesiredProperies"), new
            {
                deviceId,
                desiredProperties
            }, true);

            if (!response.IsSuccess)
                throw response.GetException();
        }
        
        /// <summary>
        /// itemId is nullable and sent as the bare body. When it has no value, null itself is the
        /// body passed to SendPostRequestAsync rather than an omitted field.
        /// </summary>
        public DataTable GetWinAgentSettingsDataSource(int? itemId)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<DataTable, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDataSource"), itemId, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// Awaitable form; the DataTable in Data is returned as received.
        /// </summary>
        public async Task<DataTable> GetWinAgentSettingsDataSourceAsync(int? itemId)
        {
            var response = await SendPostRequestAsync<DataTable, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDataSource"), itemId, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }


        /// <summary>
        /// Fetches one settings record, sending the bare id as the body, the same shape as the
        /// device and item lookups above.
        /// </summary>
        public WinAgentSettings GetWinAgentSettings(int id)
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettings"), id, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable settings lookup with the same bare-id body.
        /// </summary>
        public async Task<WinAgentSettings> GetWinAgentSettingsAsync(int id)
        {
            var response = await SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettings"), id, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        
        /// <summary>
        /// The endpoint takes no arguments, so an empty anonymous object is sent as the body. The
        /// response still goes through the usual success check.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsDefault()
        {
            var response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDefault"), new { }, true);
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable form of the default-settings read, also posting an empty object.
        /// </summary>
        public async Task<WinAgentSettings> GetWinAgentSettingsDefaultAsync()
        {
            var response = await SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDefault"), new { }, true);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
    }
}
