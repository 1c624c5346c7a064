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
