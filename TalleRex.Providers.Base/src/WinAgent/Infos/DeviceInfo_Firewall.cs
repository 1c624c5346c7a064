/*
 * Holds firewall state per network profile as a data contract. The domain flag is nullable and may
 * be absent, while the other two are plain booleans that default to false.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_Firewall
    {
        [DataMember]
        public bool? IsDomainNetworksEnabled { get; set; }

        [DataMember]
        public bool IsHomeOrWorkNetworksEnabled { get; set; }
        [DataMember]
        public bool IsPublicNetworksEnabled { get; set; }
    }
}
