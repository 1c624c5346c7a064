/*
 * Collection of physical disks, with the per-disk type nested inside it. ToString renders only the
 * disk list as a JSON array, dropping the collection's own TimeTaken_Seconds, while each disk,
 * itself a DeviceInfo_Data, keeps its own in its JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_DisksPhysical : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_DiskPhysical> Disks { get; set; }

        public DeviceInfo_DisksPhysical()
        {
            Disks = new List<DeviceInfo_DiskPhysical>();
        }

        public override string ToString()
        {
            // Casting each disk to object fits the base helper's List<object> parameter; with two
            // disks the output is a two-element JSON array. Disks must be non-null here.
            return ToString(Disks.ConvertAll(l => (object) l));
        }

        /// <summary>
        /// Nested, so outside code names it DeviceInfo_DisksPhysical.DeviceInfo_DiskPhysical.
        /// </summary>
        [AutoDataContract]
        public class DeviceInfo_DiskPhysical : DeviceInfo_Data
        {
            [DataMember]
            public string Caption { get; set; }

            [DataMember]
            public string DeviceID { get; set; }

            [DataMember]
            public string FirmwareRevision { get; set; }

            [DataMember]
            public string InterfaceType { get; set; }

            [DataMember]
            public string Manufacturer { get; set; }

            [DataMember]
            public string Model { get; set; }

            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public int Partitions { get; set; }

            [DataMember]
            public string SerialNumber { get; set; }

            /// <summary>
            /// SizeB and SizeGB are set independently of each other.
            /// </summary>
            [DataMember]
            public long SizeB { get; set; }

            [DataMember]
            public int SizeGB { get; set; }

            public string Status { get; set; }
        }
    }
}
