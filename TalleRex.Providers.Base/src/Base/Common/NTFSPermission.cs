/*
 * Bit-flag set of file and directory permissions, with one distinct bit per permission.
 */
using System;

namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// Flags lets values combine, for example Read | Write = 48, which can be tested with HasFlag;
    /// zero has no member name and means no permission.
    /// </summary>
    [Flags, Serializable()]
    public enum NTFSPermission
    {
        /// <summary>Give full control on the specified file or directory.</summary>
        FullControl = 1,

        /// <summary>Give modify access on the specified file or directory.</summary>
        Modify = 2,

        /// <summary>Give execute access on the specified file or directory.</summary>
        Execute = 4,

        /// <summary>Give read &amp; write access on the specified file or directory.</summary>
        ListFolderContents = 8,

        /// <summary>Give read access on the specified file or directory.</summary>
        Read = 16,

        /// <summary>Give write access on the specified file or directory.</summary>
        Write = 32
    }
}
