/*
 * Client-side proxy calls for Microsoft 365 groups, guest users, service health and Intune device
 * policies, each turning its arguments into a POST to an enterprise-server endpoint under
 * "esMicrosoftOnlineServices/" named after the method. Every operation comes as a pair: a
 * synchronous method that passes a request lambda to AsyncHelpers.RunSync, and an async method
 * that awaits SendPostRequestAsync directly, with both building the same URI and body. Arguments
 * are packed into a generic body object whose type parameters mirror the parameter list, except
 * where a single int or settings object is posted as the body itself, or EmptyBody when there are
 * no arguments. A non-success ApiResponse is turned into the exception from GetException and
 * thrown, so callers never receive a failed response. On success the void methods return nothing
 * and the others return the response's Data.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Sends the whole members array in one request together with the item and group ids. The
        /// body's generic arguments (int, string, ExchangeAccount[]) follow the parameter order, so
        /// reordering parameters means changing both the body type and the constructor call. The
        /// single-type-argument SendPostRequestAsync yields an ApiResponse with no Data, so nothing
        /// is returned on success.
        /// </summary>
        public void SetGroupMembers(int itemId, string groupId, ExchangeAccount[] members) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<GroupMembersBody<int, string, ExchangeAccount[]>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetGroupMembers"), new GroupMembersBody<int, string, ExchangeAccount[]>(itemId, groupId, members), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of SetGroupMembers with the same URI and body. Because the throw happens
        /// inside an async method, a non-success response faults the returned task, and the
        /// exception from GetException surfaces when the caller awaits it.
        /// </summary>
        public async System.Threading.Tasks.Task SetGroupMembersAsync(int itemId, string groupId, ExchangeAccount[] members) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<GroupMembersBody<int, string, ExchangeAccount[]>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetGroupMembers"), new GroupMembersBody<int, string, ExchangeAccount[]>(itemId, groupId, members), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Identifies the group by the item id plus the group id string. The endpoint path is a
        /// literal passed to EnviromentHelper.GetUri, so it must stay identical in this method and
        /// its async twin.
        /// </summary>
        public void DeleteMicrosoft365Group(int itemId, string groupId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<DeleteMicrosoft365GroupBody<int, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteMicrosoft365Group"), new DeleteMicrosoft365GroupBody<int, string>(itemId, groupId), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Same request as DeleteMicrosoft365Group, awaited instead of run through RunSync. A
        /// failure faults the task rather than throwing at the call site before the await.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteMicrosoft365GroupAsync(int itemId, string groupId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<DeleteMicrosoft365GroupBody<int, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteMicrosoft365Group"), new DeleteMicrosoft365GroupBody<int, string>(itemId, groupId), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Posts six values in parameter order, with owners given as user principal names in a
        /// string array. Nothing is returned, so a caller that needs the updated group state has to
        /// request it with another call.
        /// </summary>
        public void UpdateMicrosoft365Group(int itemId, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<UpdateMicrosoft365GroupBody<int, string, string, string, string, string[]>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateMicrosoft365Group"), new UpdateMicrosoft365GroupBody<int, string, string, string, string, string[]>(itemId, groupId, displayName, mailNickname, description, ownersUserPrincipalNames), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of UpdateMicrosoft365Group. Its body type and constructor arguments must be
        /// kept in step with the sync version, since each method builds its own body independently.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateMicrosoft365GroupAsync(int itemId, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<UpdateMicrosoft365GroupBody<int, string, string, string, string, string[]>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateMicrosoft365Group"), new UpdateMicrosoft365GroupBody<int, string, string, string, string, string[]>(itemId, groupId, displayName, mailNickname, description, ownersUserPrincipalNames), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Takes no group id, because the group does not exist yet, and returns apiResult.Data as a
        /// string. The response type comes from the first type argument of
        /// SendPostRequestAsync&lt;string, object&gt;. The body is typed as object, so the compiler
        /// does not check CreateMicrosoft365GroupBody's type parameters against anything, and a
        /// mismatched body still compiles.
        /// </summary>
        public string CreateMicrosoft365Group(int itemId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<string> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<string>>(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateMicrosoft365Group"), new CreateMicrosoft365GroupBody<int, string, string, string, string[]>(itemId, displayName, mailNickname, description, ownersUserPrincipalNames), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of CreateMicrosoft365Group. It returns the same Data string once the awaited
        /// response reports success.
        /// </summary>
        public async System.Threading.Tasks.Task<string> CreateMicrosoft365GroupAsync(int itemId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<string> apiResult = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateMicrosoft365Group"), new CreateMicrosoft365GroupBody<int, string, string, string, string[]>(itemId, displayName, mailNickname, description, ownersUserPrincipalNames), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Takes no arguments and posts an EmptyBody instance rather than an item id, so the client
        /// sends no organization scope for this lookup. Returns the OrganizationSecurityGroup array
        /// from Data.
        /// </summary>
        public OrganizationSecurityGroup[] GetPartnerSecurityGroups() { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<OrganizationSecurityGroup[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<OrganizationSecurityGroup[]>>(() => SendPostRequestAsync<OrganizationSecurityGroup[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerSecurityGroups"), new EmptyBody(), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetPartnerSecurityGroups. It also posts EmptyBody and returns Data after
        /// the success check.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationSecurityGroup[]> GetPartnerSecurityGroupsAsync() { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<OrganizationSecurityGroup[]> apiResult = await SendPostRequestAsync<OrganizationSecurityGroup[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerSecurityGroups"), new EmptyBody(), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Both ids are int, so swapping itemId and accountId at a call site compiles without
        /// complaint. UnSyncGroupBody receives them in that order. Besides the exception thrown for
        /// a non-success ApiResponse, the returned ResultObject is passed back so the caller can
        /// inspect it.
        /// </summary>
        public ResultObject UnSyncGroupWithO365(int itemId, int accountId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ResultObject> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ResultObject>>(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UnSyncGroupWithO365"), new UnSyncGroupBody<int, int>(itemId, accountId), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of UnSyncGroupWithO365. It returns the same ResultObject from Data.
        /// </summary>
        public async System.Threading.Tasks.Task<ResultObject> UnSyncGroupWithO365Async(int itemId, int accountId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ResultObject> apiResult = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UnSyncGroupWithO365"), new UnSyncGroupBody<int, int>(itemId, accountId), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Paging, filtering and sorting are all forwarded to the server in one seven-value body,
        /// and nothing here validates them. For example, startRow 20 and maximumRows 10 go out
        /// unchanged as the sixth and seventh body values, and zero or negative values are posted
        /// as given. The NoLoginFilter value is passed through in second position.
        /// </summary>
        public GuestUsersPaged GetGuestUsersPaged(int itemId, NoLoginFilter noLoginFilter, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUsersPaged> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUsersPaged>>(() => SendPostRequestAsync<GuestUsersPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUsersPaged"), new GuestUsersPagedBody<int, NoLoginFilter, string, string, string, int, int>(itemId, noLoginFilter, filterColumn, filterValue, sortColumn, startRow, maximumRows), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetGuestUsersPaged. It uses the same seven-value body in the same order,
        /// so any change to the parameters must be mirrored in both methods.
        /// </summary>
        public async System.Threading.Tasks.Task<GuestUsersPaged> GetGuestUsersPagedAsync(int itemId, NoLoginFilter noLoginFilter, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUsersPaged> apiResult = await SendPostRequestAsync<GuestUsersPaged, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUsersPaged"), new GuestUsersPagedBody<int, NoLoginFilter, string, string, string, int, int>(itemId, noLoginFilter, filterColumn, filterValue, sortColumn, startRow, maximumRows), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Sends both the user principal name and the objectId of the guest in one body. Nothing is
        /// returned, so success is signalled only by the absence of an exception.
        /// </summary>
        public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<RemoveGuestUserBody<int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveGuestUser"), new RemoveGuestUserBody<int, string, string>(itemId, userPrincipalName, objectId), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of RemoveGuestUser. A non-success response faults the returned task.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveGuestUserAsync(int itemId, string userPrincipalName, string objectId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<RemoveGuestUserBody<int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveGuestUser"), new RemoveGuestUserBody<int, string, string>(itemId, userPrincipalName, objectId), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Looks a guest up by objectId only, unlike RemoveGuestUser, which also sends the user
        /// principal name. Returns the GuestUser from Data after the success check.
        /// </summary>
        public GuestUser GetGuestUser(int itemId, string objectId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser>>(() => SendPostRequestAsync<GuestUser, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUser"), new GuestUserBody<int, string>(itemId, objectId), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetGuestUser. It uses the same two-value body.
        /// </summary>
        public async System.Threading.Tasks.Task<GuestUser> GetGuestUserAsync(int itemId, string objectId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser> apiResult = await SendPostRequestAsync<GuestUser, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUser"), new GuestUserBody<int, string>(itemId, objectId), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// expirationTimeInDays is an int sent unchanged alongside the invite text, redirect URL
        /// and display name. The method returns nothing, so the caller gets no objectId for the
        /// invited guest. A later GetGuestUsers or GetGuestUsersPaged call is the way shown here to
        /// find it.
        /// </summary>
        public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl, string displayName) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<InviteGuestUserBody<int, string, string, int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/InviteGuestUser"), new InviteGuestUserBody<int, string, string, int, string, string>(itemId, emailAddress, inviteMessage, expirationTimeInDays, redirectUrl, displayName), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of InviteGuestUser. The six body values are passed in the same order as the
        /// sync version.
        /// </summary>
        public async System.Threading.Tasks.Task InviteGuestUserAsync(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl, string displayName) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<InviteGuestUserBody<int, string, string, int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/InviteGuestUser"), new InviteGuestUserBody<int, string, string, int, string, string>(itemId, emailAddress, inviteMessage, expirationTimeInDays, redirectUrl, displayName), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Changes only the expiration period of an existing guest identified by objectId. The day
        /// count is forwarded as given, with no range check on the client.
        /// </summary>
        public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<GuestUserExpirationTimeBody<int, string, int>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateGuestUserExpirationTime"), new GuestUserExpirationTimeBody<int, string, int>(itemId, objectId, expirationTimeInDays), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of UpdateGuestUserExpirationTime. It posts the same three-value body.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateGuestUserExpirationTimeAsync(int itemId, string objectId, int expirationTimeInDays) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<GuestUserExpirationTimeBody<int, string, int>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateGuestUserExpirationTime"), new GuestUserExpirationTimeBody<int, string, int>(itemId, objectId, expirationTimeInDays), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Posts the bare itemId as the body object instead of wrapping it in a named body type, as
        /// the multi-argument calls do. The whole guest list comes back as one array in Data, with
        /// no paging.
        /// </summary>
        public GuestUser[] GetGuestUsers(int itemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser[]>>(() => SendPostRequestAsync<GuestUser[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUsers"), itemId, true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetGuestUsers. It also posts the bare itemId.
        /// </summary>
        public async System.Threading.Tasks.Task<GuestUser[]> GetGuestUsersAsync(int itemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<GuestUser[]> apiResult = await SendPostRequestAsync<GuestUser[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGuestUsers"), itemId, true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Renames an existing guest identified by objectId. Nothing is returned, so a caller
        /// needing the new state must call GetGuestUser afterwards.
        /// </summary>
        public void SetGuestUserDisplayName(int itemId, string objectId, string displayName) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync<GuestUserDisplayNameBody<int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetGuestUserDisplayName"), new GuestUserDisplayNameBody<int, string, string>(itemId, objectId, displayName), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }

        /// <summary>
        /// Async twin of SetGuestUserDisplayName. It uses the same three-value body.
        /// </summary>
        public async System.Threading.Tasks.Task SetGuestUserDisplayNameAsync(int itemId, string objectId, string displayName) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse apiResult = await SendPostRequestAsync<GuestUserDisplayNameBody<int, string, string>>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetGuestUserDisplayName"), new GuestUserDisplayNameBody<int, string, string>(itemId, objectId, displayName), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } }
        /// <summary>
        /// Like GetGuestUsers, it posts the bare itemId as the body. It returns the ServiceHealth
        /// array from Data.
        /// </summary>
        public ServiceHealth[] GetHealthOverviews(int itemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ServiceHealth[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ServiceHealth[]>>(() => SendPostRequestAsync<ServiceHealth[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetHealthOverviews"), itemId, true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetHealthOverviews. It returns the same ServiceHealth array once the
        /// awaited response succeeds.
        /// </summary>
        public async System.Threading.Tasks.Task<ServiceHealth[]> GetHealthOverviewsAsync(int itemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<ServiceHealth[]> apiResult = await SendPostRequestAsync<ServiceHealth[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetHealthOverviews"), itemId, true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// The parameter is named orgItemId but is posted exactly as itemId is in the other
        /// single-int calls, as the bare body object.
        /// </summary>
        public IntuneDevicesProfile[] GetIntuneDevicesProfiles(int orgItemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<IntuneDevicesProfile[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<IntuneDevicesProfile[]>>(() => SendPostRequestAsync<IntuneDevicesProfile[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneDevicesProfiles"), orgItemId, true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of GetIntuneDevicesProfiles. It posts the bare orgItemId.
        /// </summary>
        public async System.Threading.Tasks.Task<IntuneDevicesProfile[]> GetIntuneDevicesProfilesAsync(int orgItemId) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<IntuneDevicesProfile[]> apiResult = await SendPostRequestAsync<IntuneDevicesProfile[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetIntuneDevicesProfiles"), orgItemId, true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Posts the DeviceIntuneSettings instance itself as the body and returns the exported
        /// policy as a byte array from Data. The bytes are handed back as received, with no
        /// decoding on the client side.
        /// </summary>
        public byte[] ExportIntuneDevicesPolicyFromDeviceSettings(DeviceIntuneSettings settings) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]>>(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExportIntuneDevicesPolicyFromDeviceSettings"), settings, true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of ExportIntuneDevicesPolicyFromDeviceSettings. It uses the same body and
        /// byte-array result.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> ExportIntuneDevicesPolicyFromDeviceSettingsAsync(DeviceIntuneSettings settings) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]> apiResult = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExportIntuneDevicesPolicyFromDeviceSettings"), settings, true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
        /// <summary>
        /// Unlike the settings-based export, this one wraps the template settings array and the
        /// target platform together in ExportIntuneDevicesPolicyBody. The two exports go to
        /// different endpoints, and both return raw bytes from Data.
        /// </summary>
        public byte[] ExportIntuneDevicesPolicy(IntuneDeviceTemplateSetting[] settings, IntuneSettingsPlatformType platform) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]> apiResult = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]>>(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExportIntuneDevicesPolicy"), new ExportIntuneDevicesPolicyBody<IntuneDeviceTemplateSetting[], IntuneSettingsPlatformType>(settings, platform), true, default)); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }

        /// <summary>
        /// Async twin of ExportIntuneDevicesPolicy. It builds the same two-value body and returns
        /// the exported bytes after the success check.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> ExportIntuneDevicesPolicyAsync(IntuneDeviceTemplateSetting[] settings, IntuneSettingsPlatformType platform) { TalleRex.Base.BaseProxy.Base.Models.ApiResponse<byte[]> apiResult = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ExportIntuneDevicesPolicy"), new ExportIntuneDevicesPolicyBody<IntuneDeviceTemplateSetting[], IntuneSettingsPlatformType>(settings, platform), true, default); if (!apiResult.IsSuccess) { throw apiResult.GetException(); } return apiResult.Data; }
    }
}
