/*
 * One driver entry: device name, INF name, manufacturer and a signed flag defaulting to false; it
 * does not derive from DeviceInfo_Data.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_DriverInfo
    {
        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public string InfName { get; set; }

        [DataMember]
        public bool IsSigned { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }
    }
}
