/*
 * Wraps server routes under "esWindowsAgent/" for device diagnostics, device naming, drive
 * mapping, uptime and remote AD user management. Every method works the same way: it builds the
 * route URI with EnviromentHelper.GetUri, posts its arguments through the inherited
 * SendPostRequestAsync, and throws the exception from response.GetException when IsSuccess is
 * false. Typed calls then return response.Data. Synchronous methods run the same request through
 * AsyncHelpers.RunSync, so a paired sync and async method send identical bodies to the same route.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Json;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// Posts the bare integer id as the body rather than wrapping it in an object, so the route
        /// receives a plain number with no field name.
        /// </summary>
        public async Task ReinstallScreenConnectClientAsync(int id)
        {
            var response = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ReinstallScreenConnectClient"), id);
            // A failed response is never returned to the caller; it becomes an exception, so a
            // normal return means the server reported success.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// The defaults here are the Complete profile with generateDiagnosis false, which differ
        /// from RequestDeviceDiagnostics (Quick, true). Callers that leave out the optional
        /// arguments get different behaviour from the two methods.
        /// </summary>
        public void SendLogs(string email, int id, DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Complete, bool generateDiagnosis = false, string complaint = null, int? ticketId = null)
        {
            // The anonymous object names each field after its parameter. Optional values left at
            // null, such as complaint, are placed in the body unchanged rather than dropped or
            // checked here.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SendLogs"), new { email = email, id = id, profile = profile, generateDiagnosis = generateDiagnosis, complaint = complaint, ticketId = ticketId }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async twin of SendLogs. It posts the same body with the same defaults, so changing a
        /// field in one method without the other makes the two send different requests.
        /// </summary>
        public async Task SendLogsAsync(string email, int id, DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Complete, bool generateDiagnosis = false, string complaint = null, int? ticketId = null)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SendLogs"), new { email = email, id = id, profile = profile, generateDiagnosis = generateDiagnosis, complaint = complaint, ticketId = ticketId });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Asks for diagnostics by deviceId with no email address. The defaults are the Quick
        /// profile and generateDiagnosis true, the reverse of the SendLogs defaults.
        /// </summary>
        public void RequestDeviceDiagnostics(int deviceId, DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Quick, bool generateDiagnosis = true, string complaint = null, int? ticketId = null)
        {
            // The call ignores any response payload and only checks IsSuccess, so nothing about
            // the collection result comes back to the caller.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RequestDeviceDiagnostics"), new { deviceId = deviceId, profile = profile, generateDiagnosis = generateDiagnosis, complaint = complaint, ticketId = ticketId }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of RequestDeviceDiagnostics with identical defaults and body fields.
        /// </summary>
        public async Task RequestDeviceDiagnosticsAsync(int deviceId, DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.Quick, bool generateDiagnosis = true, string complaint = null, int? ticketId = null)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RequestDeviceDiagnostics"), new { deviceId = deviceId, profile = profile, generateDiagnosis = generateDiagnosis, complaint = complaint, ticketId = ticketId });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Sends deviceId and an optional complaint, and returns the server's
        /// DiagnosticProfileRecommendation. A caller can use that result to choose the profile it
        /// passes to RequestDeviceDiagnostics.
        /// </summary>
        public DiagnosticProfileRecommendation GetRecommendedDiagnosticProfile(int deviceId, string complaint = null)
        {
            // The first type argument sets the type of response.Data. The second, object, lets the
            // anonymous body pass through without a named request type.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DiagnosticProfileRecommendation, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRecommendedDiagnosticProfile"), new { deviceId = deviceId, complaint = complaint }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async counterpart of GetRecommendedDiagnosticProfile. It returns response.Data only
        /// after the success check has passed.
        /// </summary>
        public async Task<DiagnosticProfileRecommendation> GetRecommendedDiagnosticProfileAsync(int deviceId, string complaint = null)
        {
            var response = await SendPostRequestAsync<DiagnosticProfileRecommendation, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRecommendedDiagnosticProfile"), new { deviceId = deviceId, complaint = complaint });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts to SetFriendlyName with the field friendlyName. UpdateDeviceName below uses a
        /// separate route and the field name, so the two cannot be swapped by changing only the
        /// URI.
        /// </summary>
        public void SetFriendlyName(int deviceId, string friendlyName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetFriendlyName"), new { deviceId = deviceId, friendlyName = friendlyName }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of SetFriendlyName with the same two body fields.
        /// </summary>
        public async Task SetFriendlyNameAsync(int deviceId, string friendlyName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetFriendlyName"), new { deviceId = deviceId, friendlyName = friendlyName });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Sends the new name under the field name. No trimming or null check happens here, so an
        /// empty or null name is posted as given.
        /// </summary>
        public void UpdateDeviceName(int deviceId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceName"), new { deviceId = deviceId, name = name }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of UpdateDeviceName.
        /// </summary>
        public async Task UpdateDeviceNameAsync(int deviceId, string name)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateDeviceName"), new { deviceId = deviceId, name = name });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Like ReinstallScreenConnectClientAsync, this posts the raw id as the whole body rather
        /// than an object with a deviceId field.
        /// </summary>
        public void UnmapDrives(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UnmapDrives"), id));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of UnmapDrives, with the same bare-integer body.
        /// </summary>
        public async Task UnmapDrivesAsync(int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UnmapDrives"), id);
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Mirror of UnmapDrives on the RemapDrives route. It has the same bare-id body and no
        /// result beyond the success check.
        /// </summary>
        public void RemapDrives(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemapDrives"), id));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of RemapDrives.
        /// </summary>
        public async Task RemapDrivesAsync(int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/RemapDrives"), id);
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Returns a nullable TimeSpan, so a successful response can still yield null. Callers must
        /// handle null separately from a thrown failure.
        /// </summary>
        public System.TimeSpan? GetUpTime(int deviceId)
        {
            // deviceId is posted as a bare value, typed as object through the second generic
            // argument.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.TimeSpan?, object>(EnviromentHelper.GetUri("esWindowsAgent/GetUpTime"), deviceId));
            if (!response.IsSuccess) throw response.GetException();
            // Returned only on success, so null here comes from the response data and not from a
            // failed call.
            return response.Data;
        }

        /// <summary>
        /// Async form of GetUpTime with the same nullable result.
        /// </summary>
        public async Task<System.TimeSpan?> GetUpTimeAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<System.TimeSpan?, object>(EnviromentHelper.GetUri("esWindowsAgent/GetUpTime"), deviceId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Returns the boolean from response.Data after the success check. A failed request throws
        /// instead of returning false.
        /// </summary>
        public bool AnyMappedRemoteAdUser(int deviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/AnyMappedRemoteAdUser"), deviceId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of AnyMappedRemoteAdUser.
        /// </summary>
        public async Task<bool> AnyMappedRemoteAdUserAsync(int deviceId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/AnyMappedRemoteAdUser"), deviceId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Forwards filtering, sorting and paging arguments to the server unchanged. For example,
        /// startRow 20 and maximumRows 10 are sent as 20 and 10, and this method computes and
        /// validates neither.
        /// </summary>
        public RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
        {
            // All eight arguments go in one anonymous object. The page itself, together with
            // anything else RemoteAdUsersPaged carries, comes back in response.Data.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RemoteAdUsersPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUsersPaged"), new { deviceId = deviceId, isImported = isImported, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, withInfo = withInfo }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of GetRemoteAdUsersPaged with the same body fields.
        /// </summary>
        public async Task<RemoteAdUsersPaged> GetRemoteAdUsersPagedAsync(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
        {
            var response = await SendPostRequestAsync<RemoteAdUsersPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUsersPaged"), new { deviceId = deviceId, isImported = isImported, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, withInfo = withInfo });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Looks up one remote AD user by pairing userId with deviceId in the body.
        /// </summary>
        public RemoteAdUser GetRemoteAdUser(int deviceId, int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RemoteAdUser, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUser"), new { deviceId = deviceId, userId = userId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async form of GetRemoteAdUser.
        /// </summary>
        public async Task<RemoteAdUser> GetRemoteAdUserAsync(int deviceId, int userId)
        {
            var response = await SendPostRequestAsync<RemoteAdUser, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUser"), new { deviceId = deviceId, userId = userId });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Sends the whole OrganizationUser array in one request. A null or empty array is posted
        /// as is, with no check on this side.
        /// </summary>
        public void UpdateRemoteAdUsers(int deviceId, OrganizationUser[] users)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateRemoteAdUsers"), new { deviceId = deviceId, users = users }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of UpdateRemoteAdUsers.
        /// </summary>
        public async Task UpdateRemoteAdUsersAsync(int deviceId, OrganizationUser[] users)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateRemoteAdUsers"), new { deviceId = deviceId, users = users });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// One route serves both enabling and disabling: isEnabled carries the choice.
        /// </summary>
        public void SetDeviceRemoteAd(int deviceId, bool isEnabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceRemoteAd"), new { deviceId = deviceId, isEnabled = isEnabled }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of SetDeviceRemoteAd.
        /// </summary>
        public async Task SetDeviceRemoteAdAsync(int deviceId, bool isEnabled)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceRemoteAd"), new { deviceId = deviceId, isEnabled = isEnabled });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Imports the listed user ids in one request. autoMapping is passed through for the server
        /// to act on, and userIds is not checked for null, empty or duplicate entries here.
        /// </summary>
        public void ImportRemoteAdUsers(int deviceId, int[] userIds, bool autoMapping)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ImportRemoteAdUsers"), new { deviceId = deviceId, userIds = userIds, autoMapping = autoMapping }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of ImportRemoteAdUsers.
        /// </summary>
        public async Task ImportRemoteAdUsersAsync(int deviceId, int[] userIds, bool autoMapping)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ImportRemoteAdUsers"), new { deviceId = deviceId, userIds = userIds, autoMapping = autoMapping });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Sends the ids to detach as a single array.
        /// </summary>
        public void DetachRemoteAdUsers(int deviceId, int[] userIds)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DetachRemoteAdUsers"), new { deviceId = deviceId, userIds = userIds }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of DetachRemoteAdUsers.
        /// </summary>
        public async Task DetachRemoteAdUsersAsync(int deviceId, int[] userIds)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DetachRemoteAdUsers"), new { deviceId = deviceId, userIds = userIds });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Adds users by id together with a domainName and levelId. All four values are posted
        /// exactly as received.
        /// </summary>
        public void AddNewRemoteUsers(int deviceId, int[] userIds, string domainName, int levelId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddNewRemoteUsers"), new { deviceId = deviceId, userIds = userIds, domainName = domainName, levelId = levelId }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of AddNewRemoteUsers.
        /// </summary>
        public async Task AddNewRemoteUsersAsync(int deviceId, int[] userIds, string domainName, int levelId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddNewRemoteUsers"), new { deviceId = deviceId, userIds = userIds, domainName = domainName, levelId = levelId });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Maps one remote user to one local user per call. Mapping several pairs takes one request
        /// for each pair.
        /// </summary>
        public void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/MapRemoteAdUsers"), new { deviceId = deviceId, remoteUserId = remoteUserId, localUserId = localUserId }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of MapRemoteAdUsers.
        /// </summary>
        public async Task MapRemoteAdUsersAsync(int deviceId, int remoteUserId, int localUserId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/MapRemoteAdUsers"), new { deviceId = deviceId, remoteUserId = remoteUserId, localUserId = localUserId });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Posts a whole RemoteAdUserEditModel under the field user, next to deviceId.
        /// </summary>
        public void UpdateRemoteAdUser(int deviceId, RemoteAdUserEditModel user)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateRemoteAdUser"), new { deviceId = deviceId, user = user }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Async form of UpdateRemoteAdUser.
        /// </summary>
        public async Task UpdateRemoteAdUserAsync(int deviceId, RemoteAdUserEditModel user)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateRemoteAdUser"), new { deviceId = deviceId, user = user });
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Returns the same RemoteAdUserEditModel type that UpdateRemoteAdUser accepts, so a caller
        /// can load a model by accountId, change it, and send it back. The lookup key here is named
        /// accountId, unlike userId in GetRemoteAdUser.
        /// </summary>
        public RemoteAdUserEditModel GetRemoteAdUserEditModel(int deviceId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RemoteAdUserEditModel, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUserEditModel"), new { deviceId = deviceId, accountId = accountId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
