/*
 * Declares operations that link panel accounts with users held in a device's RemoteAd directory:
 * paged listing, importing, detaching, adding, mapping and unmapping users. It also covers
 * creating and deleting accounts there, pushing password changes, enabling the feature per device,
 * and listing devices with sync enabled.
 */
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Core.Common.HostedSolution;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer
{
    public interface IRemoteAdController
    {
        /// <summary>
        /// userId and isImported are nullable, unlike the other filters.
        /// </summary>
        RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, int? userId, bool? isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo);
        RemoteAdUser GetRemoteAdUser(int deviceId, int userId);
        void UpdateRemoteAdUsers(int deviceId, List<OrganizationUser> users);
        void CreateUserInRemoteAd(int itemId, int accountId, int deviceId, string password);
        void DeleteUserFromRemoteAd(int accountId);
        void SyncPasswordFromPanelToRemoteAd(int itemId, int accountId, string newPassword);
        void SetDeviceRemoteAd(int deviceId, bool isEnabled);
        void ImportRemoteAdUsers(int deviceId, List<int> userIds);
        void DetachRemoteAdUsers(int deviceId, List<int> userIds);
        void AddNewRemoteUsers(int deviceId, List<int> userIds, string domainName, int levelId);
        /// <summary>
        /// Pairs one remote user id with one local id; unmapping needs only the remote id.
        /// </summary>
        void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId);
        void UnmapRemoteAdUsers(int deviceId, int remoteUserId);
        List<RemoteAdUser> GetOrgUserRemoteUsers(int itemId, int orgUserId);
        List<DeviceInfo> GetAdSyncEnabledDevices(int itemId);

    }
}
