/*
 * Internal, external and external IPv6 addresses as strings; ToString serializes all three through
 * the base class.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Ip : DeviceInfo_Data
    {
        public string InternalIp { get; set; }

        public string ExternalIp { get; set; }

        public string ExternalIpV6 { get; set; }
    }
}
