/*
 * Internal and external addresses, plus an external IPv6 one, all as strings.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Ip : DeviceInfo_Data
    {
        public string InternalIp { get; set; }

        public string ExternalIp { get; set; }

        public string ExternalIpV6 { get; set; }

    }
}
