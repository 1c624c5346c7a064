/*
 * Holds a device's internal and external IP addresses as plain strings with DisplayName labels,
 * without any format check.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportIpAddress
    {
        [System.ComponentModel.DisplayName("Internal Ip Address")]
        public string InternalIp { get; set; }
        [System.ComponentModel.DisplayName("External Ip Address")]
        public string ExternalIp { get; set; }

    }
}
