/*
 * Collects physical disks in a list created empty. ToString serializes just that list as a JSON
 * array, so the wrapper's own Log and TimeTaken_Seconds are left out, and a null Disks would throw
 * in ConvertAll.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_DisksPhysical : DeviceInfo_Data
    {
        public DeviceInfo_DisksPhysical()
        {
            this.Disks = new List<DeviceInfo_DiskPhysical>();
        }

        public List<DeviceInfo_DiskPhysical> Disks { get; set; }
        public override string ToString() => ToString(Disks.ConvertAll(l => (object)l));

        /// <summary>
        /// The nested disk entry also derives from DeviceInfo_Data, so each disk carries its own
        /// Log and timing, and these do appear in the array output.
        /// </summary>
        public class DeviceInfo_DiskPhysical : DeviceInfo_Data
        {
            public string Caption { get; set; }

            public string DeviceID { get; set; }

            public string FirmwareRevision { get; set; }

            public string InterfaceType { get; set; }

            public string Manufacturer { get; set; }

            public string Model { get; set; }

            public string Name { get; set; }

            public int Partitions { get; set; }

            public string SerialNumber { get; set; }

            public long SizeB { get; set; }

            public int SizeGB { get; set; }

            public string Status { get; set; }
        }
    }
}
