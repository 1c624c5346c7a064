/*
 * Declares remote AD user operations scoped by deviceId: paged listing, import, detach, map and
 * unmap, create, delete, disable and password sync. Some calls take an organization itemId and
 * accountId instead of a deviceId.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public interface IRemoteAdController
    {
        /// <summary>
        /// userId and isImported are nullable, so either can be passed as null. Paging uses a
        /// startRow offset and a maximumRows count.
        /// </summary>
        RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, int? userId, bool? isImported, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo);

        RemoteAdUser GetRemoteAdUser(int deviceId, int userId);

        void UpdateRemoteAdUsers(int deviceId, List<OrganizationUser> users);

        void CreateUserInRemoteAd(int itemId, int accountId, int deviceId, string password);

        void DeleteUserFromRemoteAd(int accountId);

        void SyncPasswordFromPanelToRemoteAd(int itemId, int accountId, string newPassword);

        void SetDeviceRemoteAd(int deviceId, bool isEnabled);

        void ImportRemoteAdUsers(int deviceId, List<int> userIds, bool autoMapping);

        void DetachRemoteAdUsers(int deviceId, List<int> userIds);

        void AddNewRemoteUsers(int deviceId, List<int> userIds, string domainName, int levelId);

        /// <summary>
        /// Mapping takes both a remote and a local user id, while UnmapRemoteAdUsers takes only the
        /// remote id.
        /// </summary>
        void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId);

        void UnmapRemoteAdUsers(int deviceId, int remoteUserId);
        List<RemoteAdUser> GetOrgUserRemoteUsers(int itemId, int orgUserId);

        List<DeviceInfo> GetAdSyncEnabledDevices(int itemId);

        bool AnyMappedRemoteAdUser(int deviceId);

        void DisableRemoteAdUser(int deviceId, int accountId, bool disable);

        void UpdateRemoteAdUser(int deviceId, RemoteAdUserEditModel user);

        RemoteAdUserEditModel GetRemoteAdUserEditModel(int deviceId, int accountId);
    }
}
