/*
 * Client-side wrappers that send local user and group operations for devices, report generation
 * and heartbeat flag lookups to the esWindowsAgent endpoints of the server. Every method follows
 * one pattern: it builds a URI from a fixed relative path with EnviromentHelper.GetUri and posts
 * its arguments as the body through SendPostRequestAsync. If IsSuccess is false, it throws the
 * exception that GetException returns; otherwise it returns Data or nothing. Each operation comes
 * as a pair: a synchronous method that hands the same request to AsyncHelpers.RunSync, and an
 * async method that awaits it. None of these methods reads or writes a field, so they can be
 * called in any order.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        #region Get
        /// <summary>
        /// Requests one page of a device's local users. All six arguments go into an anonymous
        /// object whose property names are taken from the parameter names, so renaming a parameter
        /// changes the body the endpoint receives. The client checks nothing: a null filterValue or
        /// a negative startRow is sent unchanged, and a page such as startRow 20 with maximumRows
        /// 10 is passed on as exactly those two numbers.
        /// </summary>
        public DeviceLocalUsersPaged GetDeviceLocalUsers(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // RunSync is given a lambda rather than a running task, so the request is only started
            // inside the helper.
            ApiResponse<DeviceLocalUsersPaged> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalUsersPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalUsers"),
                new { deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));

            // A failed response never reaches the caller as a value. The exception from
            // GetException is thrown instead, so callers handle errors with try/catch rather than
            // by inspecting Data.
            if (!results.IsSuccess)
                throw results.GetException();

            // Data is returned as the response holds it, with no copying or filtering.
            return results.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceLocalUsers. The path literal and body shape are repeated here
        /// rather than shared, so any change to one method must be made to the other as well.
        /// </summary>
        public async Task<DeviceLocalUsersPaged> GetDeviceLocalUsersAsync(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            ApiResponse<DeviceLocalUsersPaged> results = await SendPostRequestAsync<DeviceLocalUsersPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalUsers"),
                new { deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows });

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Same paging arguments and body as GetDeviceLocalUsers, sent to the groups endpoint and
        /// typed as DeviceLocalGroupsPaged.
        /// </summary>
        public DeviceLocalGroupsPaged GetDeviceLocalGroups(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            ApiResponse<DeviceLocalGroupsPaged> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalGroupsPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroups"),
                new { deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceLocalGroups; keep its path and anonymous body in step with the
        /// synchronous version.
        /// </summary>
        public async Task<DeviceLocalGroupsPaged> GetDeviceLocalGroupsAsync(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            ApiResponse<DeviceLocalGroupsPaged> results = await SendPostRequestAsync<DeviceLocalGroupsPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroups"),
                new { deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows });

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Fetches one local user by its Guid. Unlike the paged calls, the Guid itself is the whole
        /// body rather than a property of a wrapper object.
        /// </summary>
        public DeviceLocalUser GetDeviceLocalUser(Guid id)
        {
            ApiResponse<DeviceLocalUser> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalUser, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalUser"),
                id));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceLocalUser, posting the same bare Guid.
        /// </summary>
        public async Task<DeviceLocalUser> GetDeviceLocalUserAsync(Guid id)
        {
            ApiResponse<DeviceLocalUser> results = await SendPostRequestAsync<DeviceLocalUser, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalUser"),
                id);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Fetches one local group, again sending the bare Guid as the body.
        /// </summary>
        public DeviceLocalGroup GetDeviceLocalGroup(Guid id)
        {
            ApiResponse<DeviceLocalGroup> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalGroup, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroup"),
                id));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        public async Task<DeviceLocalGroup> GetDeviceLocalGroupAsync(Guid id)
        {
            ApiResponse<DeviceLocalGroup> results = await SendPostRequestAsync<DeviceLocalGroup, object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroup"),
                id);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Lists the groups a local user belongs to. The user is identified only by its Guid, and
        /// no device id is sent.
        /// </summary>
        public DeviceLocalGroup[] GetDeviceLocalGroupsForUser(Guid localUserId)
        {
            ApiResponse<DeviceLocalGroup[]> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalGroup[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroupsForUser"),
                localUserId));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceLocalGroupsForUser.
        /// </summary>
        public async Task<DeviceLocalGroup[]> GetDeviceLocalGroupsForUserAsync(Guid localUserId)
        {
            ApiResponse<DeviceLocalGroup[]> results = await SendPostRequestAsync<DeviceLocalGroup[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceLocalGroupsForUser"),
                localUserId);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Reverse of GetDeviceLocalGroupsForUser: returns the members of one group, keyed by the
        /// group's Guid.
        /// </summary>
        public DeviceLocalUser[] GetDeviceUsersForLocalGroup(Guid localGroupId)
        {
            ApiResponse<DeviceLocalUser[]> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceLocalUser[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUsersForLocalGroup"),
                localGroupId));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetDeviceUsersForLocalGroup.
        /// </summary>
        public async Task<DeviceLocalUser[]> GetDeviceUsersForLocalGroupAsync(Guid localGroupId)
        {
            ApiResponse<DeviceLocalUser[]> results = await SendPostRequestAsync<DeviceLocalUser[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDeviceUsersForLocalGroup"),
                localGroupId);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }
        #endregion

        #region Set
        /// <summary>
        /// Posts a LocalUsersInfo object for a device. It is wrapped together with deviceId, so the
        /// body has exactly two properties, deviceId and localUsersInfo.
        /// </summary>
        public void SetLocalUsersInfo(int deviceId, LocalUsersInfo localUsersInfo)
        {
            // The non-generic SendPostRequestAsync overload yields an ApiResponse without a Data
            // payload, so only the success flag is checked.
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLocalUsersInfo"),
                new { deviceId, localUsersInfo }));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of SetLocalUsersInfo with the same two-property body.
        /// </summary>
        public async Task SetLocalUsersInfoAsync(int deviceId, LocalUsersInfo localUsersInfo)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetLocalUsersInfo"),
                new { deviceId, localUsersInfo });

            if (!results.IsSuccess)
                throw results.GetException();
        }
        #endregion

        #region Delete
       
        /// <summary>
        /// Sends only the user's Guid. Unlike AddUserToLocalGroupCommand, no device id goes with
        /// it.
        /// </summary>
        public void DeleteLocalUserCommand(Guid localUserId)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteLocalUserCommand"),
                localUserId));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of DeleteLocalUserCommand.
        /// </summary>
        public async Task DeleteLocalUserCommandAsync(Guid localUserId)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteLocalUserCommand"),
                localUserId);

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Group counterpart of DeleteLocalUserCommand, sending the bare group Guid.
        /// </summary>
        public void DeleteLocalGroupCommand(Guid groupId)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteLocalGroupCommand"),
                groupId));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of DeleteLocalGroupCommand.
        /// </summary>
        public async Task DeleteLocalGroupCommandAsync(Guid groupId)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteLocalGroupCommand"),
                groupId);

            if (!results.IsSuccess)
                throw results.GetException();
        }
        #endregion

        #region Update
        /// <summary>
        /// Posts the whole DeviceLocalUserToUpdate object as the body. No field is checked or
        /// changed on the client before sending.
        /// </summary>
        public void UpdateLocalUserCommand(DeviceLocalUserToUpdate deviceLocalUserToUpdate)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateLocalUserCommand"),
                deviceLocalUserToUpdate));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of UpdateLocalUserCommand.
        /// </summary>
        public async Task UpdateLocalUserCommandAsync(DeviceLocalUserToUpdate deviceLocalUserToUpdate)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateLocalUserCommand"),
                deviceLocalUserToUpdate);

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Takes the same DeviceLocalGroup type that GetDeviceLocalGroup returns, so a fetched
        /// group object can be edited and passed straight back here.
        /// </summary>
        public void UpdateLocalGroupCommand(DeviceLocalGroup deviceLocalGroup)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateLocalGroupCommand"),
                deviceLocalGroup));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of UpdateLocalGroupCommand.
        /// </summary>
        public async Task UpdateLocalGroupCommandAsync(DeviceLocalGroup deviceLocalGroup)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateLocalGroupCommand"),
                deviceLocalGroup);

            if (!results.IsSuccess)
                throw results.GetException();
        }
        #endregion

        #region Others

        /// <summary>
        /// Sends newPassword alongside localUserId in one anonymous body. The method returns
        /// nothing, so success is known only from the absence of an exception.
        /// </summary>
        public void ResetPasswordLocalUserCommand(Guid localUserId, string newPassword)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetPasswordLocalUserCommand"),
                new { localUserId, newPassword }));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        public async Task ResetPasswordLocalUserCommandAsync(Guid localUserId, string newPassword)
        {
            // Async twin of ResetPasswordLocalUserCommand; its body has the same two property
            // names.
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetPasswordLocalUserCommand"),
                new { localUserId, newPassword});

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// A membership change carries deviceId, groupId and userId together. This method and
        /// DeleteUserFromGroupCommand share that body shape and differ only in the endpoint path.
        /// </summary>
        public void AddUserToLocalGroupCommand(int deviceId, Guid groupId, Guid userId)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddUserToLocalGroupCommand"),
                new { deviceId, groupId, userId }));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of AddUserToLocalGroupCommand.
        /// </summary>
        public async Task AddUserToLocalGroupCommandAsync(int deviceId, Guid groupId, Guid userId)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddUserToLocalGroupCommand"),
                new { deviceId, groupId, userId });

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Removes a user from a group using the same three-property body as
        /// AddUserToLocalGroupCommand.
        /// </summary>
        public void DeleteUserFromGroupCommand(int deviceId, Guid groupId, Guid userId)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteUserFromGroupCommand"),
                new { deviceId, groupId, userId }));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of DeleteUserFromGroupCommand.
        /// </summary>
        public async Task DeleteUserFromGroupCommandAsync(int deviceId, Guid groupId, Guid userId)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteUserFromGroupCommand"),
                new { deviceId, groupId, userId });

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Returns the report content as the raw byte array held in Data, with itemId as the entire
        /// body. Saving the bytes or streaming them onward is left to the caller.
        /// </summary>
        public byte[] GenerateDevicesLocalUsersReportExcel(int itemId)
        {
            ApiResponse<byte[]> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesLocalUsersReportExcel"),
                itemId));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GenerateDevicesLocalUsersReportExcel.
        /// </summary>
        public async Task<byte[]> GenerateDevicesLocalUsersReportExcelAsync(int itemId)
        {
            ApiResponse<byte[]> results = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GenerateDevicesLocalUsersReportExcel"),
                itemId);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Posts only the address string as the body. The method returns nothing, so no report
        /// content ever reaches this client.
        /// </summary>
        public void GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify)
        {
            ApiResponse results = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/GenerateAllDevicesLocalUsersReportAndSendEmail"),
                emailToNotify));

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Async twin of GenerateAllDevicesLocalUsersReportAndSendEmail.
        /// </summary>
        public async Task GenerateAllDevicesLocalUsersReportAndSendEmailAsync(string emailToNotify)
        {
            ApiResponse results = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/GenerateAllDevicesLocalUsersReportAndSendEmail"),
                emailToNotify);

            if (!results.IsSuccess)
                throw results.GetException();
        }

        /// <summary>
        /// Reads a device's HeartbeatCommandFlag, using its integer device id as the whole body.
        /// </summary>
        public HeartbeatCommandFlag GetHeartbeatCommandFlag(int deviceId)
        {
            ApiResponse<HeartbeatCommandFlag> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<HeartbeatCommandFlag, object>(EnviromentHelper.GetUri("esWindowsAgent/GetHeartbeatCommandFlag"),
                deviceId));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetHeartbeatCommandFlag.
        /// </summary>
        public async Task<HeartbeatCommandFlag> GetHeartbeatCommandFlagAsync(int deviceId)
        {
            ApiResponse<HeartbeatCommandFlag> results =  await SendPostRequestAsync<HeartbeatCommandFlag, object>(EnviromentHelper.GetUri("esWindowsAgent/GetHeartbeatCommandFlag"),
                deviceId);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Looks up the same flag type by Guid instead. This call goes to a separate endpoint, so
        /// it is not interchangeable with the integer overload.
        /// </summary>
        public HeartbeatCommandFlag GetHeartbeatCommandFlagByGuid(Guid guid)
        {
            ApiResponse<HeartbeatCommandFlag> results = AsyncHelpers.RunSync(() => SendPostRequestAsync<HeartbeatCommandFlag, object>(EnviromentHelper.GetUri("esWindowsAgent/GetHeartbeatCommandFlagByGuid"),
                guid));

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }

        /// <summary>
        /// Async twin of GetHeartbeatCommandFlagByGuid.
        /// </summary>
        public async Task<HeartbeatCommandFlag> GetHeartbeatCommandFlagByGuidAsync(Guid guid)
        {
            ApiResponse<HeartbeatCommandFlag> results = await SendPostRequestAsync<HeartbeatCommandFlag, object>(EnviromentHelper.GetUri("esWindowsAgent/GetHeartbeatCommandFlagByGuid"),
                guid);

            if (!results.IsSuccess)
                throw results.GetException();

            return results.Data;
        }
        #endregion
    }
}
