using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents the logical disk for a virtual machine.
    /// </summary>
    [AutoDataContract]
    public class LogicalDisk
    {
        /// <summary>
        /// Drive letter of volume.
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// Free space of volume in bytes.
        /// </summary>
        public long FreeSpace { get; set; }

        /// <summary>
        /// Size of volume in bytes.
        /// </summary>
        public long Size { get; set; }
    }
}
