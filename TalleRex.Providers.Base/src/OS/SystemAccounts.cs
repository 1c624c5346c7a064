// The operating-system values (users, groups, quotas, permissions, file listings) that the SharePoint, OS and storage providers hand through
// under the TalleRex.Providers.OS names that TalleRex.Providers.WebServices/TalleRex.Server (SharePointServer, StorageSpaceServices), TalleRex.EnterpriseServer.Code and the portal use.
using System;

namespace TalleRex.Providers.OS
{
    [Serializable]
    public class SystemUser : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class SystemGroup : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }
}

namespace TalleRex.Providers.OS
{
    /// <summary>A folder quota of a file server.</summary>
    [Serializable]
    public class Quota
    {
    }

    /// <summary>An account's rights on a folder, handed through the storage-space and OS providers.</summary>
    [Serializable]
    public class UserPermission
    {
        // What the cloud-folder repair tasks read of a folder's NTFS entry: the account (its sAMAccountName and
        // display name) and whether it may write.
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public bool Write { get; set; }
    }

    /// <summary>One entry of a recursive file listing.</summary>
    [Serializable]
    public class FileCheckResult
    {
        // What the Unix OS provider (TalleRex.Core.Unix) lists of each entry.
        public string FullName { get; set; }
        public bool IsDirectory { get; set; }
    }
}
