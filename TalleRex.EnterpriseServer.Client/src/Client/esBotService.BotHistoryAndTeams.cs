/*
 * Wraps remote bot-service operations as client calls, each posting to a path under esBotService
 * that the inherited EnviromentHelper resolves to a full URI. Every operation comes as a pair: a
 * blocking method that runs the post inside AsyncHelpers.RunSync, and an async method that awaits
 * it directly, with both sending the same route and payload. Calls that yield data unwrap the
 * ApiResponse with GetDataOrException, while calls with no result end in ThrowExceptionIfFails.
 * Several arguments travel together as an anonymous object whose property names come from the
 * parameter names, while a single argument is posted as a bare value.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esBotService : ServiceProxy
    {
        #region Security and Auth

        /// <summary>
        /// Blocking form: the calling thread waits in AsyncHelpers.RunSync until the post
        /// completes, then the token is taken from the typed ApiResponse. The account id is posted
        /// as a bare integer, not wrapped in an object.
        /// </summary>
        public JwtTokenResponse IssueJwtTokenForBotAdminOrgUser(int accountId)
        {
            return AsyncHelpers.RunSync<ApiResponse<JwtTokenResponse>>(async () =>
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context. Because the caller is blocked in RunSync, resuming on that context
                // could deadlock on single-threaded contexts such as UI threads.
                return await SendPostRequestAsync<JwtTokenResponse>(base.EnviromentHelper.GetUri("esBotService/IssueJwtTokenForBotAdminOrgUser"), accountId).ConfigureAwait(false);
            }).GetDataOrException<JwtTokenResponse>();
        }

        /// <summary>
        /// Uses the same route and bare account id as the blocking form, awaited directly. Without
        /// ConfigureAwait here, the continuation resumes on the caller's context.
        /// </summary>
        public async Task<JwtTokenResponse> IssueJwtTokenForBotAdminOrgUserAsync(int accountId)
        {
            return (await SendPostRequestAsync<JwtTokenResponse>
                (base.EnviromentHelper.GetUri("esBotService/IssueJwtTokenForBotAdminOrgUser"), accountId))
                .GetDataOrException<JwtTokenResponse>();
        }

        /// <summary>
        /// The four arguments become the properties orgItemId, userEmails, cwTicketId and
        /// priorityName of an anonymous object, so renaming a parameter also renames the posted
        /// field. The response carries no data, and ThrowExceptionIfFails is the only handling
        /// applied to it.
        /// </summary>
        public void MarkUsersRiskyFromIncident(int orgItemId, string[] userEmails, int cwTicketId, string priorityName)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/MarkUsersRiskyFromIncident"), new { orgItemId, userEmails, cwTicketId, priorityName }).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// Must stay in step with the blocking form, using the same route and the same anonymous
        /// shape, or the two variants will send different requests.
        /// </summary>
        public async Task MarkUsersRiskyFromIncidentAsync(int orgItemId, string[] userEmails, int cwTicketId, string priorityName)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/MarkUsersRiskyFromIncident"), new { orgItemId, userEmails, cwTicketId, priorityName }))
                .ThrowExceptionIfFails();
        }

        #endregion

        /// <summary>
        /// No argument is checked before sending. A null startDate or endDate goes out as a null
        /// property, and zero or negative page values reach the server as given. For example,
        /// pageNumber 0 with pageSize 25 is posted unchanged.
        /// </summary>
        public ConversationHistoryResultPaged GetBotHistoryPaged(int itemId, string aadObjectId, int pageNumber, int pageSize, DateTime? startDate, DateTime? endDate, string searchQuery)
        {
            return AsyncHelpers.RunSync<ApiResponse<ConversationHistoryResultPaged>>(async () =>
            {
                return await SendPostRequestAsync<ConversationHistoryResultPaged>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryPaged"),
                    new { itemId, aadObjectId, pageNumber, pageSize, startDate, endDate, searchQuery }).ConfigureAwait(false);
            }).GetDataOrException<ConversationHistoryResultPaged>();
        }

        /// <summary>
        /// Posts the same seven-property payload as GetBotHistoryPaged, awaited without blocking.
        /// </summary>
        public async Task<ConversationHistoryResultPaged> GetBotHistoryPagedAsync(int itemId, string aadObjectId, int pageNumber, int pageSize, DateTime? startDate, DateTime? endDate, string searchQuery)
        {
            return (await SendPostRequestAsync<ConversationHistoryResultPaged>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryPaged"),
                    new { itemId, aadObjectId, pageNumber, pageSize, startDate, endDate, searchQuery })).GetDataOrException<ConversationHistoryResultPaged>();
        }

        /// <summary>
        /// Sends the same filters as GetBotHistoryPaged but no pageNumber or pageSize fields. The
        /// byte array from the response payload is returned as is, and nothing is written to disk
        /// here.
        /// </summary>
        public byte[] GetBotHistoryExcelData(int itemId, string aadObjectId, DateTime? startDate, DateTime? endDate, string searchQuery)
        {
            return AsyncHelpers.RunSync<ApiResponse<byte[]>>(async () =>
            {
                return await SendPostRequestAsync<byte[]>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryExcelData"),
                    new { itemId, aadObjectId, startDate, endDate, searchQuery }).ConfigureAwait(false);
            }).GetDataOrException<byte[]>();
        }

        /// <summary>
        /// Any change to the filter properties must be mirrored in the blocking form above.
        /// </summary>
        public async Task<byte[]> GetBotHistoryExcelDataAsync(int itemId, string aadObjectId, DateTime? startDate, DateTime? endDate, string searchQuery)
        {
            return (await SendPostRequestAsync<byte[]>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryExcelData"),
                    new { itemId, aadObjectId, startDate, endDate, searchQuery })).GetDataOrException<byte[]>();
        }

        /// <summary>
        /// Addresses one history entry by the pair itemId and logId, both sent in one anonymous
        /// object rather than as separate values.
        /// </summary>
        public ConversationHistoryItemDetails GetBotHistoryDetails(int itemId, int logId)
        {
            return AsyncHelpers.RunSync<ApiResponse<ConversationHistoryItemDetails>>(async () =>
            {
                return await SendPostRequestAsync<ConversationHistoryItemDetails>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryDetails"),
                    new { itemId, logId }).ConfigureAwait(false);
            }).GetDataOrException<ConversationHistoryItemDetails>();
        }

        /// <summary>
        /// Uses the same route and two-property payload as GetBotHistoryDetails.
        /// </summary>
        public async Task<ConversationHistoryItemDetails> GetBotHistoryDetailsAsync(int itemId, int logId)
        {
            return (await SendPostRequestAsync<ConversationHistoryItemDetails>(base.EnviromentHelper.GetUri("esBotService/GetBotHistoryDetails"),
                    new { itemId, logId }))
                    .GetDataOrException<ConversationHistoryItemDetails>();
        }

        /// <summary>
        /// Posts ticketId and email together and returns the string payload of the response
        /// unchanged.
        /// </summary>
        public string UploadUserLogsInBackground(int ticketId, string email)
        {
            return AsyncHelpers.RunSync<ApiResponse<string>>(async () =>
            {
                return await SendPostRequestAsync<string>(base.EnviromentHelper.GetUri("esBotService/UploadUserLogsInBackground"),
                    new { ticketId, email }).ConfigureAwait(false);
            }).GetDataOrException<string>();
        }

        /// <summary>
        /// This is the awaited twin of UploadUserLogsInBackground. Keep both payloads identical.
        /// </summary>
        public async Task<string> UploadUserLogsInBackgroundAsync(int ticketId, string email)
        {
            return (await SendPostRequestAsync<string>(base.EnviromentHelper.GetUri("esBotService/UploadUserLogsInBackground"), new { ticketId, email }))
                .GetDataOrException<string>();
        }

        /// <summary>
        /// The data object is nested under a property named data beside ticketId, so its own fields
        /// arrive one level down in the posted body. No result is read back.
        /// </summary>
        public void UploadThreadHuntingQueryData(int ticketId, ThreadHuntingQueryExcelData data)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/UploadThreadHuntingQueryData"),
                    new { ticketId, data }).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// Uses the same nested payload as the blocking form, awaited directly.
        /// </summary>
        public async Task UploadThreadHuntingQueryDataAsync(int ticketId, ThreadHuntingQueryExcelData data)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/UploadThreadHuntingQueryData"), new { ticketId, data }))
                .ThrowExceptionIfFails();
        }

        /// <summary>
        /// The taskId string is posted as a bare value, not as an object with a taskId property.
        /// </summary>
        public UserLogs GetUploadedUserLogs(string taskId)
        {
            return AsyncHelpers.RunSync<ApiResponse<UserLogs>>(async () =>
            {
                return await SendPostRequestAsync<UserLogs>(base.EnviromentHelper.GetUri("esBotService/GetUploadedUserLogs"), taskId).ConfigureAwait(false);
            }).GetDataOrException<UserLogs>();
        }

        /// <summary>
        /// Posts the same bare string body as GetUploadedUserLogs.
        /// </summary>
        public async Task<UserLogs> GetUploadedUserLogsAsync(string taskId)
        {
            return (await SendPostRequestAsync<UserLogs>(base.EnviromentHelper.GetUri("esBotService/GetUploadedUserLogs"), taskId)).GetDataOrException<UserLogs>();
        }

        /// <summary>
        /// The item id is posted as a bare integer, and the installation status is unwrapped from
        /// the typed response.
        /// </summary>
        public TeamsAppInstallationStatus GetBotInstalledVersionInfo(int itemId)
        {
            return AsyncHelpers.RunSync<ApiResponse<TeamsAppInstallationStatus>>(async () =>
            {
                return await SendPostRequestAsync<TeamsAppInstallationStatus>(base.EnviromentHelper.GetUri("esBotService/GetBotInstalledVersionInfo"),
                    itemId).ConfigureAwait(false);
            }).GetDataOrException<TeamsAppInstallationStatus>();
        }

        /// <summary>
        /// This is the awaited counterpart of GetBotInstalledVersionInfo, with the same route and
        /// body.
        /// </summary>
        public async Task<TeamsAppInstallationStatus> GetBotInstalledVersionInfoAsync(int itemId)
        {
            return (await SendPostRequestAsync<TeamsAppInstallationStatus>(base.EnviromentHelper.GetUri("esBotService/GetBotInstalledVersionInfo"), itemId))
                .GetDataOrException<TeamsAppInstallationStatus>();
        }

        /// <summary>
        /// Fire-and-check call: the bare item id is posted, and only the response status matters,
        /// through ThrowExceptionIfFails.
        /// </summary>
        public void AddTeamsAppForOrganizationUsers(int itemId)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddTeamsAppForOrganizationUsers"),
                    itemId).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// Same route and bare item id as AddTeamsAppForOrganizationUsers.
        /// </summary>
        public async Task AddTeamsAppForOrganizationUsersAsync(int itemId)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddTeamsAppForOrganizationUsers"), itemId)).ThrowExceptionIfFails();
        }

        /// <summary>
        /// Posts only the bare item id and returns nothing, so any outcome beyond failure is not
        /// visible to the caller.
        /// </summary>
        public void AddOrUpdateTeamsAppConsentForOrganizationUsers(int itemId)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddOrUpdateTeamsAppConsentForOrganizationUsers"), itemId).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// This is the awaited twin of AddOrUpdateTeamsAppConsentForOrganizationUsers.
        /// </summary>
        public async Task AddOrUpdateTeamsAppConsentForOrganizationUsersAsync(int itemId)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddOrUpdateTeamsAppConsentForOrganizationUsers"), itemId)).ThrowExceptionIfFails();
        }

        /// <summary>
        /// The returned bool is read from the response payload, separately from the response
        /// status. Both flags are always sent, so a caller cannot change one and leave the other
        /// untouched.
        /// </summary>
        public bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin, bool isBotDebugEnabled)
        {
            return AsyncHelpers.RunSync<ApiResponse<bool>>(async () =>
            {
                return await SendPostRequestAsync<bool>(base.EnviromentHelper.GetUri("esBotService/UpdateBotUserAdminRole"), new { itemId, accountId, 
                    isAdmin, isBotDebugEnabled }).ConfigureAwait(false);
            }).GetDataOrException<bool>();
        }

        /// <summary>
        /// The multi-line anonymous object has the same four properties as the blocking form. The
        /// extra space before &lt;bool&gt; is only formatting.
        /// </summary>
        public async Task<bool> UpdateBotUserAdminRoleAsync(int itemId, int accountId, bool isAdmin, bool isBotDebugEnabled)
        {
            return (await SendPostRequestAsync <bool>(base.EnviromentHelper.GetUri("esBotService/UpdateBotUserAdminRole"), new
            {
                itemId,
                accountId,
                isAdmin,
                isBotDebugEnabled
            })
            ).GetDataOrException<bool>();
        }

        /// <summary>
        /// The defaults are saveToHistory true, allowEmojiReaction false, messageType Info and
        /// metadata null. Callers that omit them send those values explicitly, and a null metadata
        /// is posted as a null property. Changing a default here without also changing
        /// SendTeamsMessageAsync makes the two variants post different messages for the same call.
        /// </summary>
        public void SendTeamsMessage(int userId, string tenantId, string aadUserId, string message, bool saveToHistory = true, bool allowEmojiReaction = false,
            TelriVanMessageType messageType = TelriVanMessageType.Info, Dictionary<string, string> metadata = null)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/SendTeamsMessage"),
                   new { userId, tenantId, aadUserId, message, saveToHistory, allowEmojiReaction, messageType, metadata }).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// The optional parameters must keep the same defaults as SendTeamsMessage.
        /// </summary>
        public async Task SendTeamsMessageAsync(int userId, string tenantId, string aadUserId, string message, bool saveToHistory = true, bool allowEmojiReaction = false,
          TelriVanMessageType messageType = TelriVanMessageType.Info, Dictionary<string, string> metadata = null)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/SendTeamsMessage"),
                   new { userId, tenantId, aadUserId, message, saveToHistory, allowEmojiReaction, messageType, metadata })).ThrowExceptionIfFails();
        }

        /// <summary>
        /// Despite the Async suffix, this method blocks in RunSync and returns void. The name
        /// mirrors the route esBotService/SendTeamsMessagesBatchAsync. The payload carries the
        /// array aadUsersIds in place of the single aadUserId used by SendTeamsMessage, and the
        /// other options share its defaults.
        /// </summary>
        public void SendTeamsMessagesBatchAsync(int userId, string tenantId, string[] aadUsersIds, string message, bool saveToHistory = true, bool allowEmojiReaction = false,
            TelriVanMessageType messageType = TelriVanMessageType.Info, Dictionary<string, string> metadata = null)
        {
            AsyncHelpers.RunSync<ApiResponse>(async () =>
            {
                return await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/SendTeamsMessagesBatchAsync"),
                   new { userId, tenantId, aadUsersIds, message, saveToHistory, allowEmojiReaction, messageType, metadata }).ConfigureAwait(false);
            }).ThrowExceptionIfFails();
        }

        /// <summary>
        /// This is the awaitable form of SendTeamsMessagesBatchAsync, which gives the doubled
        /// suffix. It posts to the same route with the same payload and defaults.
        /// </summary>
        public async Task SendTeamsMessagesBatchAsyncAsync(int userId, string tenantId, string[] aadUsersIds, string message, 
            bool saveToHistory = true, bool allowEmojiReaction = false, TelriVanMessageType messageType = TelriVanMessageType.Info, 
            Dictionary<string, string> metadata = null)
        {
            (await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/SendTeamsMessagesBatchAsync"),
                   new { userId, tenantId, aadUsersIds, message, saveToHistory, allowEmojiReaction, messageType, metadata })).ThrowExceptionIfFails();
        }

        /// <summary>
        /// The device name is posted as a bare string, and the managed-device record is unwrapped
        /// from the typed response.
        /// </summary>
        public ManagedDeviceInfo GetManagedDevice(string deviceName)
        {
            return AsyncHelpers.RunSync<ApiResponse<ManagedDeviceInfo>>(async () =>
            {
                return await SendPostRequestAsync<ManagedDeviceInfo>(base.EnviromentHelper.GetUri("esBotService/GetManagedDevice"),
                    deviceName).ConfigureAwait(false);
            }).GetDataOrException<ManagedDeviceInfo>();
        }

        /// <summary>
        /// Uses the same route and bare string body as GetManagedDevice.
        /// </summary>
        public async Task<ManagedDeviceInfo> GetManagedDeviceAsync(string deviceName)
        {
            return (await SendPostRequestAsync<ManagedDeviceInfo>(base.EnviromentHelper.GetUri("esBotService/GetManagedDevice"), deviceName))
                .GetDataOrException<ManagedDeviceInfo>();
        }

        /// <summary>
        /// The Guid is posted as a bare value, and the device record is unwrapped from the typed
        /// response.
        /// </summary>
        public DeviceInfo GetDeviceByManagedDeviceId(Guid deviceId)
        {
            return AsyncHelpers.RunSync<ApiResponse<DeviceInfo>>(async () =>
            {
                return await SendPostRequestAsync<DeviceInfo>(base.EnviromentHelper.GetUri("esBotService/GetDeviceByManagedDeviceId"),
                    deviceId).ConfigureAwait(false);
            }).GetDataOrException<DeviceInfo>();
        }

        /// <summary>
        /// This is the awaited counterpart of GetDeviceByManagedDeviceId, with the same route and
        /// bare Guid body.
        /// </summary>
        public async Task<DeviceInfo> GetDeviceByManagedDeviceIdAsync(Guid deviceId)
        {
            return (await SendPostRequestAsync<DeviceInfo>(base.EnviromentHelper.GetUri("esBotService/GetDeviceByManagedDeviceId"), deviceId))
                .GetDataOrException<DeviceInfo>();
        }
    }
}
