using System;

namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// The rights of a share (SMB) permission entry, as the access masks Windows gives them: each
    /// right holds the bits of the lesser ones, so FullControl has the flags of Change and Read.
    /// </summary>
    [Flags]
    public enum ShareAccessRight
    {
        Read = 0x1200A9,
        Change = 0x1301BF,
        FullControl = 0x1F01FF
    }

    /// <summary>
    /// One account's entry in a folder share's permissions (the share's counterpart of
    /// UserPermission for NTFS).
    /// </summary>
    [Serializable]
    public class ShareAccessPermission
    {
        public string AccountName { get; set; }
        public ShareAccessRight AccessRight { get; set; }
    }
}
