/*
 * Network adapter collection; the constructor starts with an empty list and ToString renders only
 * the adapters as a JSON array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Network : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_NetworkAdapter> Adapters { get; set; }

        public override string ToString()
        {
            // An empty Adapters list renders as "[]"; Adapters must be non-null for ConvertAll.
            return ToString(Adapters.ConvertAll(l => (object) l));
        }

        public DeviceInfo_Network()
        {
            Adapters = new List<DeviceInfo_NetworkAdapter>();
        }
    }
}
