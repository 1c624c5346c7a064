/*
 * Client-side calls that forward userless-credential checks, device status updates, agent version
 * lookups, log mail, IoT hub removal and diagnostic-bundle operations to the server's
 * esWindowsAgent endpoints as POST requests. Every operation comes as a blocking method and an
 * awaitable Async twin. Both post to the same relative path, built by EnviromentHelper.GetUri,
 * with the same payload. Each method checks the returned result's IsSuccess and throws the
 * exception from GetException on failure; otherwise it returns Data, or nothing for the void
 * forms. No state is kept here beyond what the ServiceProxy base supplies through
 * SendPostRequestAsync.
 */
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Base.BaseProxy.Helpers;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Sends login, password and the nullable orgItemId together as one anonymous payload and
        /// returns the server's bool. A null orgItemId is placed in the object as null rather than
        /// dropped by this method.
        /// </summary>
        public bool CheckUserlessCredentials(string login, string password, int? orgItemId)
        {
            // The request is wrapped in a lambda so AsyncHelpers.RunSync can start it from a
            // synchronous caller. The result it hands back is then checked exactly as in the async
            // twin below.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/CheckUserlessCredentials")}", new { login = login, password = password , orgItemId = orgItemId}));
            if (!result.IsSuccess)
            {
                // A failed call surfaces as whatever exception GetException builds, so callers
                // never get a false standing in for a transport or server error. A false from Data
                // is always the server's actual answer.
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckUserlessCredentials with the same path and payload. A change to
        /// either must be copied to the other, or the two callers would reach different endpoints.
        /// </summary>
        public async Task<bool> CheckUserlessCredentialsAsync(string login, string password, int? orgItemId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/CheckUserlessCredentials")}", new { login = login, password = password , orgItemId = orgItemId});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Differs from CheckUserlessCredentials only in the endpoint path. The payload and
        /// client-side error handling are identical, so any difference in behavior comes from the
        /// server action it reaches.
        /// </summary>
        public bool CheckUserlessCredentialsWithExceptions(string login, string password, int? orgItemId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/CheckUserlessCredentialsWithExceptions")}", new { login = login, password = password , orgItemId = orgItemId}));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<bool> CheckUserlessCredentialsWithExceptionsAsync(string login, string password, int? orgItemId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/CheckUserlessCredentialsWithExceptions")}", new { login = login, password = password , orgItemId = orgItemId});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Posts the bare itemId as the payload object instead of wrapping it in an anonymous type.
        /// Changing it to new { itemId } would change the shape of what SendPostRequestAsync
        /// receives.
        /// </summary>
        public DeviceUserlessCredentials GetUserlessKey(int itemId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceUserlessCredentials, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetUserlessKey")}", itemId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<DeviceUserlessCredentials> GetUserlessKeyAsync(int itemId)
        {
            var result = await SendPostRequestAsync<DeviceUserlessCredentials, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetUserlessKey")}", itemId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, whose result is only checked for success.
        /// Returning without an exception is the caller's only sign that the renewal was accepted.
        /// </summary>
        public void RenewUserlessKey(int itemId, UserlessKeyLifetime lifeTime)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/RenewUserlessKey")}", new { itemId = itemId, lifeTime = lifeTime }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Async form of RenewUserlessKey with the same path and the same itemId/lifeTime payload,
        /// so the two must be edited together.
        /// </summary>
        public async Task RenewUserlessKeyAsync(int itemId, UserlessKeyLifetime lifeTime)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/RenewUserlessKey")}", new { itemId = itemId, lifeTime = lifeTime });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Identifies the device by its Guid rather than an item id. The int the server sends back
        /// is returned unchanged; this method gives it no meaning of its own.
        /// </summary>
        public int SetDeviceAntivirusStatus(Guid guid, string status)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/SetDeviceAntivirusStatus")}", new { guid = guid, status = status}));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<int> SetDeviceAntivirusStatusAsync(Guid guid, string status)
        {
            var result = await SendPostRequestAsync<int, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/SetDeviceAntivirusStatus")}", new { guid = guid, status = status});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// orgItemId defaults to null, so callers that omit it still send the property with a null
        /// value alongside guid and apiKey.
        /// </summary>
        public int SetDeviceApiKey(Guid guid, string apiKey, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/SetDeviceApiKey")}", new { guid = guid, apiKey = apiKey, orgItemId = orgItemId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<int> SetDeviceApiKeyAsync(Guid guid, string apiKey, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync<int, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/SetDeviceApiKey")}", new { guid = guid, apiKey = apiKey, orgItemId = orgItemId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Posts an empty anonymous object because the endpoint takes no arguments but still goes
        /// through the same POST helper. The returned string is passed through as is.
        /// </summary>
        public string GetLatestAgentVersionNumber()
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetLatestAgentVersionNumber")}", new {}));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<string> GetLatestAgentVersionNumberAsync()
        {
            var result = await SendPostRequestAsync<string, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetLatestAgentVersionNumber")}", new {});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Like GetUserlessKey, posts packageName itself as the payload object. A null packageName
        /// is handed straight to SendPostRequestAsync with no check here.
        /// </summary>
        public string GetAgentLatestVersionByPackageName(string packageName)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetAgentLatestVersionByPackageName")}", packageName));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<string> GetAgentLatestVersionByPackageNameAsync(string packageName)
        {
            var result = await SendPostRequestAsync<string, object>($"{EnviromentHelper.GetUri( "esWindowsAgent/GetAgentLatestVersionByPackageName")}", packageName);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Sends the bool flag under the property name value together with the device guid. Nothing
        /// is returned, so callers learn only whether the request succeeded.
        /// </summary>
        public void SetUpdateInProcess(Guid guid, bool value, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/SetUpdateInProcess")}", new { guid = guid, value = value, orgItemId = orgItemId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public async Task SetUpdateInProcessAsync(Guid guid, bool value, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/SetUpdateInProcess")}", new { guid = guid, value = value, orgItemId = orgItemId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// The whole file byte array goes into the payload of one request, so its full size travels
        /// at once. mailRequestGuid is nullable and is sent as null when absent.
        /// </summary>
        public void SendLogsEmail(Guid guid, byte[] file, Guid? mailRequestGuid, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/SendLogsEmail")}", new { guid = guid, file = file, mailRequestGuid = mailRequestGuid, orgItemId = orgItemId}));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public async Task SendLogsEmailAsync(Guid guid, byte[] file, Guid? mailRequestGuid, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/SendLogsEmail")}", new { guid = guid, file = file, mailRequestGuid = mailRequestGuid, orgItemId = orgItemId});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Only the device Guid and the optional orgItemId are sent. No result data is read, so
        /// finishing without an exception is the only outcome callers can observe.
        /// </summary>
        public void RemoveDeviceFromAzureIoTHub(Guid deviceGuid, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/RemoveDeviceFromAzureIoTHub")}", new {deviceGuid = deviceGuid, orgItemId = orgItemId}));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public async Task RemoveDeviceFromAzureIoTHubAsync(Guid deviceGuid, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri( "esWindowsAgent/RemoveDeviceFromAzureIoTHub")}", new {deviceGuid = deviceGuid, orgItemId = orgItemId});
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Of the four upload calls (Begin, Complete, Report, Abandon), this is the only one that
        /// returns a DiagnosticBundleUploadTicket and the only one that accepts orgItemId. The
        /// caller's request object is nested under the request property next to deviceGuid.
        /// </summary>
        public DiagnosticBundleUploadTicket BeginDiagnosticBundleUpload(Guid deviceGuid, DiagnosticBundleUploadBeginRequest request, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DiagnosticBundleUploadTicket, object>($"{EnviromentHelper.GetUri("esWindowsAgent/BeginDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, request = request, orgItemId = orgItemId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Async twin of BeginDiagnosticBundleUpload, posting the same three-property payload to
        /// the same path.
        /// </summary>
        public async Task<DiagnosticBundleUploadTicket> BeginDiagnosticBundleUploadAsync(Guid deviceGuid, DiagnosticBundleUploadBeginRequest request, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync<DiagnosticBundleUploadTicket, object>($"{EnviromentHelper.GetUri("esWindowsAgent/BeginDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, request = request, orgItemId = orgItemId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// The returned bool is separate from the error path. A false Data value is returned
        /// normally, while an unsuccessful result throws before Data is read.
        /// </summary>
        public bool CompleteDiagnosticBundleUpload(Guid deviceGuid, DiagnosticBundleUploadCompleteRequest request)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esWindowsAgent/CompleteDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, request = request }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<bool> CompleteDiagnosticBundleUploadAsync(Guid deviceGuid, DiagnosticBundleUploadCompleteRequest request)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esWindowsAgent/CompleteDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, request = request });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// The progress request is wrapped with deviceGuid and nothing is returned. A failed report
        /// therefore throws rather than being silently dropped.
        /// </summary>
        public void ReportDiagnosticBundleProgress(Guid deviceGuid, DiagnosticBundleProgressRequest request)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri("esWindowsAgent/ReportDiagnosticBundleProgress")}", new { deviceGuid = deviceGuid, request = request }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public async Task ReportDiagnosticBundleProgressAsync(Guid deviceGuid, DiagnosticBundleProgressRequest request)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri("esWindowsAgent/ReportDiagnosticBundleProgress")}", new { deviceGuid = deviceGuid, request = request });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Takes the bundle's Guid and a free-text reason directly instead of a request object.
        /// Like Complete and Report, it sends no orgItemId.
        /// </summary>
        public void AbandonDiagnosticBundleUpload(Guid deviceGuid, Guid bundleGuid, string reason)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri("esWindowsAgent/AbandonDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, bundleGuid = bundleGuid, reason = reason }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public async Task AbandonDiagnosticBundleUploadAsync(Guid deviceGuid, Guid bundleGuid, string reason)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri("esWindowsAgent/AbandonDiagnosticBundleUpload")}", new { deviceGuid = deviceGuid, bundleGuid = bundleGuid, reason = reason });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Posts the bare deviceId, matching GetUserlessKey's payload style.
        /// GetDeviceDiagnosticBundles, by contrast, wraps its deviceId together with orgItemId.
        /// </summary>
        public DeviceAutoDeepDivePolicy GetDeviceAutoDeepDivePolicy(int deviceId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceAutoDeepDivePolicy, object>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAutoDeepDivePolicy")}", deviceId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async Task<DeviceAutoDeepDivePolicy> GetDeviceAutoDeepDivePolicyAsync(int deviceId)
        {
            var result = await SendPostRequestAsync<DeviceAutoDeepDivePolicy, object>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceAutoDeepDivePolicy")}", deviceId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Returns the array from Data unchanged. Nothing here replaces a missing or empty value,
        /// so callers must handle whatever the response yields.
        /// </summary>
        public DeviceDiagnosticBundleInfo[] GetDeviceDiagnosticBundles(int deviceId, int? orgItemId = null)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceDiagnosticBundleInfo[], object>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDiagnosticBundles")}", new { deviceId = deviceId, orgItemId = orgItemId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Async form of GetDeviceDiagnosticBundles with the same wrapped deviceId/orgItemId
        /// payload and the same pass-through of Data.
        /// </summary>
        public async Task<DeviceDiagnosticBundleInfo[]> GetDeviceDiagnosticBundlesAsync(int deviceId, int? orgItemId = null)
        {
            var result = await SendPostRequestAsync<DeviceDiagnosticBundleInfo[], object>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDiagnosticBundles")}", new { deviceId = deviceId, orgItemId = orgItemId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

    }
}
