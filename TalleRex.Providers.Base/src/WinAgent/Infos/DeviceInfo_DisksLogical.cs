/*
 * Wraps a list of logical disks; ToString writes only that list as a JSON array, not the wrapper's
 * own fields.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;
using System.Collections.Generic;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_DisksLogical : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_DiskLogical> Disks { get; set; }

        public DeviceInfo_DisksLogical()
        {
            Disks = new List<DeviceInfo_DiskLogical>();
        }

        public override string ToString()
        {
            // Disks must be non-null here; each element is written by its runtime type, and an
            // empty list gives "[]".
            return ToString(Disks.ConvertAll(l => (object) l));
        }
    }
}
