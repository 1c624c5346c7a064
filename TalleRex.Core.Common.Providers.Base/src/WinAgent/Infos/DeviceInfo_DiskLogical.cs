/*
 * One logical volume's details; inherits TimeTaken_Seconds and the JSON ToString from
 * DeviceInfo_Data.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_DiskLogical : DeviceInfo_Data
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public string FileSystem { get; set; }

        /// <summary>
        /// Byte count and GB count are separate properties; nothing here derives one from the
        /// other, so whoever fills the object sets both.
        /// </summary>
        [DataMember]
        public long FreeSpaceB { get; set; }

        [DataMember]
        public int FreeSpaceGB { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long SizeB { get; set; }

        [DataMember]
        public int SizeGB { get; set; }

        [DataMember]
        public string VolumeName { get; set; }

        [DataMember]
        public string VolumeSerialNumber { get; set; }

        /// <summary>
        /// Kept as text, not an enum.
        /// </summary>
        [DataMember]
        public string DriveType { get; set; }
    }
}
