/*
 * Firewall state per network profile; the domain flag is bool? and can be null, while the other
 * two default to false.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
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
