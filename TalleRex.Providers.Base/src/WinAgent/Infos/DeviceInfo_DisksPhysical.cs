/*
 * Wraps a list of physical disks and nests the per-disk type inside itself. ToString writes the
 * disks as a JSON array rather than the wrapper's own fields.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_DisksPhysical : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_DiskPhysical> Disks { get; set; }

        /// <summary>
        /// A new instance starts with an empty list so it can be filled and printed at once.
        /// DataContractSerializer does not run constructors, so a deserialized instance holds
        /// whatever list the data carried, or null.
        /// </summary>
        public DeviceInfo_DisksPhysical()
        {
            Disks = new List<DeviceInfo_DiskPhysical>();
        }

        public override string ToString()
        {
            // Disks must be non-null, because ConvertAll runs before the base method's null check.
            // Each disk is written by its runtime type, including Status and its own
            // TimeTaken_Seconds.
            return ToString(Disks.ConvertAll(l => (object) l));
        }

        /// <summary>
        /// Nested type, so code outside names it DeviceInfo_DisksPhysical.DeviceInfo_DiskPhysical.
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

            [DataMember]
            public long SizeB { get; set; }

            [DataMember]
            public int SizeGB { get; set; }
            public string Status { get; set; }
        }
    }
}
