/*
 * Wraps logical disks in a list created empty. ToString emits only the disks as a JSON array,
 * dropping Log and timing, and needs Disks to be non-null.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_DisksLogical : DeviceInfo_Data
    {
        public DeviceInfo_DisksLogical()
        {
            this.Disks = new List<DeviceInfo_DiskLogical>();
        }

        public List<DeviceInfo_DiskLogical> Disks { get; set; }

        public override string ToString() => ToString(Disks.ConvertAll(l => (object)l));
    }
}
