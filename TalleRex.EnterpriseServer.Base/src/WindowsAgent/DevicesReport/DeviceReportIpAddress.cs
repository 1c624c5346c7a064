/*
 * Pairs the device's internal and external IP addresses as unvalidated strings, each with its own
 * DisplayName label.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportIpAddress
    {
        [DisplayName("Internal Ip Address")]
        public string InternalIp { get; set; }

        [DisplayName("External Ip Address")]
        public string ExternalIp { get; set; }
    }
}
