/*
 * Wraps a list of adapters; ToString writes just that list as a JSON array.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_Network : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_NetworkAdapter> Adapters { get; set; }

        public DeviceInfo_Network()
        {
            Adapters = new List<DeviceInfo_NetworkAdapter>();
        }

        public override string ToString()
        {
            // Adapters must be non-null; each adapter is written with all its properties, and an
            // empty list gives "[]".
            return ToString(Adapters.ConvertAll(l => (object) l));
        }
    }
}
