using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.OS;

namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The calls the cloud-folder repair tasks (RepairCloudFoldersTask, RepairSharepointOnlineOneDriveShortcutsTask)
    /// make to a storage-space server. The server agent's StorageSpaceServices reads and writes no share
    /// permissions and reads no folder's NTFS entries with their rights (it lists the accounts a folder allows in,
    /// and sets NTFS permissions from a full list only), so those calls are refused the way
    /// CynedexStorageSpacesController refuses its share-permission calls.
    /// </summary>
    public partial class CynedexStorageSpacesProxy
    {
        /// <summary>The service's configuration: its address and its provider settings (e.g. ExcludeUsers).</summary>
        public IRemoteServerProxyConfiguration Config => Configuration as IRemoteServerProxyConfiguration;

        public ShareAccessPermission[] GetSharedPermissions(string fileServer, string fullPath)
        {
            throw new System.NotSupportedException("The server agent has no call that reads share permissions.");
        }

        public void GrantSharedPermissions(string fileServer, string fullPath, ShareAccessPermission[] permissions)
        {
            throw new System.NotSupportedException("The server agent has no call that grants share permissions.");
        }

        public void RevokeSharedPermissions(string fileServer, string fullPath, string[] accountNames)
        {
            throw new System.NotSupportedException("The server agent has no call that revokes share permissions.");
        }

        public FileSystemAccessPermission[] GetNtfsPermissions(string fileServer, string path)
        {
            throw new System.NotSupportedException("The server agent has no call that reads a folder's NTFS entries with their rights.");
        }

        public void GrantNtfsPermissions(string fileServer, string path, FileSystemAccessPermission[] permissions)
        {
            throw new System.NotSupportedException("The server agent has no call that adds NTFS entries by their rights.");
        }

        public void RevokeNtfsPermissions(string fileServer, string path, string[] accountNames)
        {
            throw new System.NotSupportedException("The server agent has no call that revokes folder permissions by account name.");
        }

        /// <summary>The accounts the folder allows in, as the agent's GetFolderNtfsPermissions lists them.</summary>
        public UserPermission[] GetListOfFolderNtfsPermissions(string uncPath)
        {
            return GetFolderNtfsPermissions(null, uncPath, null);
        }
    }
}
