/*
 * Collection of logical disks whose ToString renders just the list as a JSON array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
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
            // Disks must be non-null; ConvertAll runs before the base null check.
            return ToString(Disks.ConvertAll(l => (object) l));
        }
    }
}
