/*
 * Describes one logical disk as a DeviceInfo_Data subclass; instances are gathered in the Disks
 * list of DeviceInfo_DisksLogical, whose ToString writes each of them as JSON.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_DiskLogical : DeviceInfo_Data
    {

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public string FileSystem { get; set; }

        /// <summary>
        /// A byte count kept beside the int FreeSpaceGB figure; nothing here derives one from the
        /// other, so whoever fills this sets both.
        /// </summary>
        [DataMember]
        public long FreeSpaceB { get; set; }

        [DataMember]
        public int FreeSpaceGB { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// As with free space, SizeB and SizeGB are set independently and can disagree if only one
        /// is filled.
        /// </summary>
        [DataMember]
        public long SizeB { get; set; }

        [DataMember]
        public int SizeGB { get; set; }

        [DataMember]
        public string VolumeName { get; set; }

        [DataMember]
        public string VolumeSerialNumber { get; set; }

        [DataMember]
        public string DriveType { get; set; }
    }
}
