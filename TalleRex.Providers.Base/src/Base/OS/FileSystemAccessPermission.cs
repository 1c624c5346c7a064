using System;
using System.Security.AccessControl;

namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// One account's entry in a folder's NTFS permissions with its file system rights (the NTFS
    /// counterpart of ShareAccessPermission; the cloud-folder repair tasks compare, grant and revoke them).
    /// </summary>
    [Serializable]
    public class FileSystemAccessPermission
    {
        public string AccountName { get; set; }
        public FileSystemRights FileSystemRights { get; set; }
    }
}
