// Copied from 026_TalleRexCoreCommonProvidersBase/src/Virtualization/MountedDiskInfo.cs under the namespace of the server agent's
// VirtualizationServer2016 service and controller (011, 044).
namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// Describes a mounted disk. Before it is set, DiskNumber reads 0, which looks the same as disk
    /// 0.
    /// </summary>
    [AutoDataContract]
    public class MountedDiskInfo
    {
        /// <summary>
        /// Actual disk number. Only available after is mounted.
        /// </summary>
        public int DiskNumber { get; set; }

        /// <summary>
        /// Disk path. can be used to locate the physical disk under the Windows device manager
        /// </summary>
        public string DiskAddress { get; set; }

        /// <summary>
        /// Available volumes on the disk
        /// </summary>
        public string[] DiskVolumes { get; set; }
    }
}
