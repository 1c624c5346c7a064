using System;

namespace TalleRex.Core
{
    /// <summary>The mode bits of a Unix file, in the POSIX octal layout.</summary>
    [Flags]
    [Serializable]
    public enum UnixPermission
    {
        S_ISUID = 2 << 10,
        S_ISGID = 1 << 10,
        S_ISVTX = 1 << 9,

        S_IRUSR = 1 << 8,
        S_IWUSR = 1 << 7,
        S_IXUSR = 1 << 6,
        S_IRGRP = 1 << 5,
        S_IWGRP = 1 << 4,
        S_IXGRP = 1 << 3,
        S_IROTH = 1 << 2,
        S_IWOTH = 1 << 1,
        S_IXOTH = 1 << 0,
        S_IRWXG = S_IRGRP | S_IWGRP | S_IXGRP,
        S_IRWXU = S_IRUSR | S_IWUSR | S_IXUSR,
        S_IRWXO = S_IROTH | S_IWOTH | S_IXOTH,
        ACCESSPERMS = S_IRWXU | S_IRWXG | S_IRWXO,
        ALLPERMS = S_ISUID | S_ISGID | S_ISVTX | S_IRWXU | S_IRWXG | S_IRWXO,
        DEFFILEMODE = S_IRUSR | S_IWUSR | S_IRGRP | S_IWGRP | S_IROTH | S_IWOTH,
        S_IFMT = 0xF << 12,
        S_IFDIR = 4 << 12,
        S_IFCHR = 2 << 12,
        S_IFBLK = 6 << 12,
        S_IFREG = 8 << 12,
        S_IFIFO = 1 << 12,
        S_IFLNK = 10 << 12,
        S_IFSOCK = 12 << 12,

        Read = S_IRUSR,
        Write = S_IWUSR,
        Execute = S_IXUSR,
        GroupRead = S_IRGRP,
        GroupWrite = S_IWGRP,
        GroupExecute = S_IXGRP,
        OtherRead = S_IROTH,
        OtherWrite = S_IWOTH,
        OtherExecute = S_IXOTH,
        None = 0,
    }
}
