/*
 * Holds adapters in a list created empty. ToString outputs only that list as JSON, omitting Log
 * and timing.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Network : DeviceInfo_Data
    {
        public DeviceInfo_Network()
        {
            Adapters = new List<DeviceInfo_NetworkAdapter>();
        }

        public List<DeviceInfo_NetworkAdapter> Adapters { get; set; }

        public override string ToString() => ToString(Adapters.ConvertAll(l => (object)l));
    }
}
