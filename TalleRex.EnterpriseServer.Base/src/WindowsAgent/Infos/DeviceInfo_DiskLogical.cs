/*
 * One logical volume with its sizes stored both in bytes and in whole gigabytes. The paired values
 * are independent properties, so whoever fills them must keep them consistent, and BitLocker state
 * is a plain bool.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_DiskLogical : DeviceInfo_Data

    {
        public string Caption { get; set; }

        public string DeviceID { get; set; }

        public string FileSystem { get; set; }

        public long FreeSpaceB { get; set; }

        public int FreeSpaceGB { get; set; }

        public string Name { get; set; }

        public long SizeB { get; set; }

        public int SizeGB { get; set; }

        public string VolumeName { get; set; }

        public string VolumeSerialNumber { get; set; }

        public string DriveType { get; set; }

        public bool IsBitlockerEnabled { get; set; }
    }
}
